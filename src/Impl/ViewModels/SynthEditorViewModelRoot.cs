/*
 * Creates every pane view model from the editor model. It then gives all of them the same
 * ForegroundPaneManager and the same AppForegroundDialogViewModel. The dialog view model is also
 * handed to model objects and to singletons, and is set as AppDialogSupport.Current. The
 * background image is loaded from the configured path at construction and reloaded when that path
 * changes, but only after Connect. Connect and Disconnect forward to the pane manager and to each
 * pane in the same order, and add or remove the path handler.
 */
using System;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Common.Base;
using System.Windows.Media;
using Path = System.IO.Path;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Impl.ViewModels.ProgramBank;

namespace ArcTraxEditor.Impl.ViewModels
{
	/// <summary>
	/// シンセサイザ エディター ビューモデル
	/// </summary>
	internal class SynthEditorViewModelRoot : CustomBindableBase
	{
		//========================================
		// Life cycle management
		//========================================

		/// <summary>
		/// 前景パネルマネージャ
		/// </summary>
		public ForegroundPaneManager PaneManager { get; }

		/// <summary>
		/// 　フォアグラウンド ダイアログ ビューモデル
		/// </summary>
		public AppForegroundDialogViewModel ForegroundDialogViewModel { get; }

		/// <summary>
		/// パラメータ エディット ペイン ビューモデル
		/// </summary>
		public ParameterEditorPaneViewModel ParameterEditorPaneViewModel { get; }

		/// <summary>
		/// 仮想キーボード ビューモデル
		/// </summary>
		public ScreenVirtualKeyboardViewModel ScreenKeyboardViewModel { get; }

		/// <summary>
		/// プログラム バンク ビューモデル
		/// </summary>
		public SynthProgramBankPaneViewModel ProgramBankPaneViewModel { get; }

		/// <summary>
		/// コンフィグレーション ペイン ビューモデル
		/// </summary>
		public CConfigPaneViewModel ConfigPaneViewModel { get; }

		/// <summary>
		/// ：カラー エディット ペイン ビューモデル
		/// </summary>
		public CColorEditPaneViewModel ColorEditPaneViewModel { get; }

		//========================================
		// Binding members
		//========================================

		/// <summary>
		/// スクリーン キーボードが表示状態か
		/// </summary>
		public PBoolean IsScreenKeyboardVisible =>
			CommonConfigModel.Instance.IsScreenKeyboardVisible;

		/// <summary>
		/// 背景画像
		/// </summary>
		public ImageSource BackgroundImageSource { get; private set; } = null;

		//========================================
		// Internal methods
		//========================================

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SynthEditorViewModelRoot( SynthEditorModelRoot editorModel )
		{
			// All child view models are created first, because the assignments below set
			// properties on them and on their sub view models.
			this.PaneManager = new ForegroundPaneManager();
			this.ForegroundDialogViewModel = new AppForegroundDialogViewModel();
			this.ParameterEditorPaneViewModel = new ParameterEditorPaneViewModel( editorModel );
			this.ScreenKeyboardViewModel = new ScreenVirtualKeyboardViewModel( editorModel.ScreenKeyboardModel );
			this.ProgramBankPaneViewModel = new SynthProgramBankPaneViewModel( editorModel.BankDomainModel );
			this.ConfigPaneViewModel = new CConfigPaneViewModel( editorModel );
			this.ColorEditPaneViewModel = new CColorEditPaneViewModel();

			// Every pane and nested view model listed below receives the one manager created
			// above, so they all share its state.
			this.ParameterEditorPaneViewModel.PaneManager = this.PaneManager;
			this.ProgramBankPaneViewModel.PaneManager = this.PaneManager;
			this.ConfigPaneViewModel.PaneManager = this.PaneManager;
			this.ConfigPaneViewModel.GeneralConfigPageViewModel.PaneManager = this.PaneManager;
			this.ScreenKeyboardViewModel.PaneManager = this.PaneManager;
			this.ColorEditPaneViewModel.PaneManager = this.PaneManager;
			this.ProgramBankPaneViewModel.ProgramSelectionViewModel.PaneManager = this.PaneManager;
			this.ParameterEditorPaneViewModel.ProgramSelectionBarViewModel.PaneManager = this.PaneManager;

			// The same dialog view model also goes to model objects and to singleton instances, so
			// dialogs raised from the model layer go through this root's dialog as well.
			this.ProgramBankPaneViewModel.BankSelectionViewModel.AppDialog = this.ForegroundDialogViewModel;
			this.ParameterEditorPaneViewModel.ProgramSelectionBarViewModel.AppDialog = this.ForegroundDialogViewModel;
			editorModel.BankDomainModel.BankManager.AppDialog = this.ForegroundDialogViewModel;
			editorModel.ScreenKeyboardModel.AppDialog = this.ForegroundDialogViewModel;
			ExternalBankImportionHelper.Instance.AppDialog = this.ForegroundDialogViewModel;
			BankShelf.Instance.AppDialog = this.ForegroundDialogViewModel;
			AppDialogSupport.Current = this.ForegroundDialogViewModel;

			// Update background image
			UpdateBackgroundImage();
		}

		/// <summary>
		/// 背景画像を更新する
		/// </summary>
		private void UpdateBackgroundImage()
		{
			// A null or empty path gives no image. Any exception while building the Uri or the
			// BitmapImage is traced and also leaves no image.
			string path = CommonConfigManager.Instance.BackgroundImagePath.Value;
			try {
				this.BackgroundImageSource = string.IsNullOrEmpty(path) == false ?
					new System.Windows.Media.Imaging.BitmapImage( new Uri( path ) ) : null;
			}
			catch (Exception ex) {
				Utils.Trace0(ex);
				this.BackgroundImageSource = null;
			}
			// The notification is raised on every call, because the property's setter raises
			// nothing itself.
			this.Notify( nameof( this.BackgroundImageSource ) );
		}

		/// <summary>
		/// バインドを確立する
		/// </summary>
		public void Connect()
		{
			// The panes are connected in construction order, and the background path handler is
			// added last, so path changes only reload the image while connected.
			this.PaneManager.Connect();
			this.ParameterEditorPaneViewModel.Connect();
			this.ScreenKeyboardViewModel.Connect();
			this.ProgramBankPaneViewModel.Connect();
			this.ConfigPaneViewModel.Connect();
			this.ColorEditPaneViewModel.Connect();

			// Models
			CommonConfigManager.Instance.BackgroundImagePath.ValueChanged += UpdateBackgroundImage;
		}

		/// <summary>
		/// バインドを解除する
		/// </summary>
		public void Disconnect()
		{
			// Mirrors Connect, so each pane and the path handler are released in the same order
			// they were connected.
			this.PaneManager.Disconnect();
			this.ParameterEditorPaneViewModel.Disconnect();
			this.ScreenKeyboardViewModel.Disconnect();
			this.ProgramBankPaneViewModel.Disconnect();
			this.ConfigPaneViewModel.Disconnect();
			this.ColorEditPaneViewModel.Disconnect();

			// Models
			CommonConfigManager.Instance.BackgroundImagePath.ValueChanged -= UpdateBackgroundImage;
		}
	}
}
