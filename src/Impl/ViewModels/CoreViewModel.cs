/*
 * Builds the view models of a synth parameter editor. ParameterEditorCoreViewModel wraps every
 * motion-knob model in a MotionKnobViewModel and builds one EffectSectionViewModel. It also swaps
 * in a new MotionSectionViewModel whenever the model's current knob changes. Each knob view model
 * chooses which ParameterModel its knob and gauge bind to, from the exc, motion and mult states
 * and the animation flag. The effect section shows one of two pages of three parameter slots,
 * captioned by that page's effect type. Each class subscribes to model events in Connect and
 * removes the same handlers in Disconnect, and the core also scales the model's waveform samples
 * into scope points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.Models.ParameterEditor;

namespace ArcTraxEditor.Impl.ViewModels
{
	/// <summary>
	/// Exposes the controls of the current knob's motion section, which
	/// ParameterEditorCoreViewModel rebuilds for each newly current knob.
	/// </summary>
	internal class MotionSectionViewModel : CustomBindableBase
	{
		private MotionKnobModel model;
		public ParameterModel PlainLevel => model.PlainLevel;
		public ParameterModel MotionLevel0 { get; set; }
		public ParameterModel MotionLevel1 { get; set; }
		public ParameterModel MotionTime => model.MotionTime;
		public ParameterModel IsMotionOn => model.IsMotionOn;
		public ParameterModel MotionWave => model.MotionWave;
		public ParameterModel WaveTweak => model.WaveTweak;
		public ParameterModel LoopMode => model.LoopMode;
		public ParameterModel LoopLevel => model.LoopLevel;
		public ParameterModel IsSyncMode => model.IsSyncMode;
		public ParameterModel IsMultMode => model.IsMultMode;
		public ParameterModel ExcSource => model.ExcSource;
		public int StepCount => 0;

		/// <summary>
		/// UpdateLink runs here so MotionLevel0 and MotionLevel1 are set before Connect subscribes
		/// to later changes.
		/// </summary>
		public MotionSectionViewModel( MotionKnobModel model )
		{
			this.model = model;
			UpdateLink();
		}

		private void UpdateLink()
		{
			// Any selection index above zero routes both levels to the exc parameters. For
			// example, index 0 binds MotionLevel0 and MotionLevel1, while index 2 binds ExcLevel0
			// and ExcLevel1.
			var isExcOn = model.ExcSource.SelectionIndexValue > 0;
			this.MotionLevel0 = isExcOn ? model.ExcLevel0 : model.MotionLevel0;
			this.MotionLevel1 = isExcOn ? model.ExcLevel1 : model.MotionLevel1;
			// Both properties are plain auto-properties, so the binding only sees the swap through
			// these explicit notifications.
			Notify( nameof( this.MotionLevel0 ) );
			Notify( nameof( this.MotionLevel1 ) );
		}

		/// <summary>
		/// Must be paired with Disconnect, or the replaced section stays subscribed to the model's
		/// ExcSource and keeps reacting to it.
		/// </summary>
		public void Connect()
		{
			model.ExcSource.ValueChanged += UpdateLink;
		}

		public void Disconnect()
		{
			model.ExcSource.ValueChanged -= UpdateLink;
		}
	}

	/// <summary>
	/// モーションノブ ビューモデル
	/// </summary>
	internal class MotionKnobViewModel : CustomBindableBase
	{
		/// <summary>
		/// Used only to report this knob as current through SetCurrentKnob.
		/// </summary>
		private readonly ParameterEditorCoreViewModel owner;
		private readonly MotionKnobModel model;
		public MotionKnobModel Model => model;
		public ParameterModel IsMotionOn => model.IsMotionOn;
		/// <summary>
		/// Both levels start as PlainLevel and change only when UpdateLink runs, which happens
		/// after a subscribed event fires or SetAnimationState is called.
		/// </summary>
		public ParameterModel KnobLevel { get; set; }
		public ParameterModel GaugeLevel { get; set; }
		/// <summary>
		/// Set by ParameterEditorCoreViewModel.UpdateMotionSection, which marks only the knob whose
		/// PRID matches the model's current knob.
		/// </summary>
		public PBoolean IsCurrent { get; } = new PBoolean( false );
		public ICommand BeginEditCommandM => this.GetCommand( this.BeginEdit, nameof( this.BeginEditCommandM ) );
		public ICommand EndEditCommandM => this.GetCommand( this.EndEdit, nameof( this.EndEditCommandM ) );

		public int StepCount => 0;

		public MotionKnobViewModel( ParameterEditorCoreViewModel owner, MotionKnobModel model )
		{
			this.owner = owner;
			this.model = model;
			this.KnobLevel = model.PlainLevel;
			this.GaugeLevel = model.PlainLevel;
		}

		/// <summary>
		/// Remembers the parameter that the edit began on, so EndEdit closes that one even if
		/// UpdateLink swapped KnobLevel mid-edit.
		/// </summary>
		private ParameterModel editHoldParamModel;

		/// <summary>
		/// The knob is made current before the edit starts, so the model's current knob changes
		/// first.
		/// </summary>
		private void BeginEdit()
		{
			this.SetAsCurrent();
			this.editHoldParamModel = this.KnobLevel;
			this.editHoldParamModel.BeginEdit();
		}

		private void EndEdit()
		{
			// The null check makes EndEdit without a prior BeginEdit, or a repeated EndEdit, do
			// nothing.
			this.editHoldParamModel?.EndEdit();
			this.editHoldParamModel = null;
		}

		private void SetAsCurrent()
		{
			this.owner.SetCurrentKnob( model.Prid );
		}

		private bool isAnimating = false;
		/// <summary>
		/// ParameterEditorCoreViewModel calls this on every knob when the model's IsAnimating value
		/// changes.
		/// </summary>
		public void SetAnimationState( bool state )
		{
			this.isAnimating = state;
			UpdateLink();
		}

		/// <summary>
		/// Rules apply in order and later ones override earlier ones. Motion on selects
		/// LastEditMotionLevel, or DisplayLevel while animating. Exc on forces DisplayLevel on
		/// both. Mult puts only the knob back on PlainLevel. For example, with motion on, not
		/// animating, exc off and mult on, the knob shows PlainLevel and the gauge shows
		/// LastEditMotionLevel.
		/// </summary>
		private void UpdateLink()
		{
			var isExcOn = model.ExcSource.SelectionIndexValue > 0;
			var isMotionOn = model.IsMotionOn.BoolValue;
			var isMultMode = model.IsMultMode.BoolValue;
			var kl = model.PlainLevel;
			var gl = model.PlainLevel;

			if( isMotionOn )
			{
				kl = model.LastEditMotionLevel;
				gl = model.LastEditMotionLevel;
				if( isAnimating )
				{
					kl = model.DisplayLevel;
					gl = model.DisplayLevel;
				}
			}
			if( isExcOn )
			{
				kl = Model.DisplayLevel;
				gl = Model.DisplayLevel;
			}
			if( isMultMode )
			{
				kl = model.PlainLevel;
			}
			// This is a reference comparison, so a notification is raised only when a different
			// parameter object is chosen.
			if( KnobLevel != kl )
			{
				this.KnobLevel = kl;
				this.Notify( nameof( this.KnobLevel ) );
			}
			if( GaugeLevel != gl )
			{
				this.GaugeLevel = gl;
				this.Notify( nameof( this.GaugeLevel ) );
			}
		}

		public void Connect()
		{
			this.model.IsMotionOn.ValueChanged += UpdateLink;
			this.model.IsMultMode.ValueChanged += UpdateLink;
			this.model.ExcSource.ValueChanged += UpdateLink;
			this.model.LastEditMotionLevelChanged += UpdateLink;
		}

		public void Disconnect()
		{
			this.model.IsMotionOn.ValueChanged -= UpdateLink;
			this.model.IsMultMode.ValueChanged -= UpdateLink;
			this.model.ExcSource.ValueChanged -= UpdateLink;
			this.model.LastEditMotionLevelChanged -= UpdateLink;
		}
	}

	/// <summary>
	/// エフェクト セクション ビューモデル
	/// </summary>
	internal class EffectSectionViewModel : CustomBindableBase
	{
		private readonly ParameterEditorCoreViewModel owner;

		//========================================
		// 計算用プロパティ
		//========================================

		public Dictionary<PRID, ParameterModel> SingleKnobs => this.owner.SingleKnobs;
		/// <summary>
		/// Each access looks the parameter up again in the owner's dictionary, so the key must
		/// exist there.
		/// </summary>
		private ParameterModel prmEffectTypeA => owner.SingleKnobs[PRID.EffectTypeA];
		private ParameterModel prmEffectTypeB => owner.SingleKnobs[PRID.EffectTypeB];

		//========================================
		// バインディング プロパティ
		//========================================

		/// <summary>
		/// エフェクト ページが表示状態かどうか
		/// </summary>
		public bool[] EffectPageIsActives
		{
			// Holds two flags, one per page, with the entry of the shown page set to true.
			get { return this.GetProp<bool[]>( nameof( this.EffectPageIsActives ) ); }
			set { this.SetProp<bool[]>( value, nameof( this.EffectPageIsActives ) ); }
		}

		/// <summary>
		/// エフェクト パラメータ スロットのビューモデル配列
		/// </summary>
		public MotionKnobViewModel[] EffectParamSlots
		{
			get { return this.GetProp<MotionKnobViewModel[]>( nameof( EffectParamSlots ) ); }
			set { this.SetProp<MotionKnobViewModel[]>( value, nameof( this.EffectParamSlots ) ); }
		}

		/// <summary>
		/// エフェクト パラメータのキャプション配列
		/// </summary>
		public string[] EffectParamCaptions
		{
			get { return this.GetProp<string[]>( nameof( this.EffectParamCaptions ) ); }
			set { this.SetProp<string[]>( value, nameof( this.EffectParamCaptions ) ); }
		}

		//========================================
		// データ
		//========================================

		private PInteger CurrentEffectPageIndex = new PInteger( 0, Int32.MinValue, Int32.MaxValue );

		//========================================
		// Internal methods
		//========================================

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">オーナー オブジェクト</param>
		public EffectSectionViewModel( ParameterEditorCoreViewModel owner )
		{
			this.owner = owner;

			// The owner's MotionKnobs must already be filled when this runs, because each PRID is
			// looked up there to reuse the owner's knob view models.
			this.effectParamSlotsA = new PRID[]{
				PRID.EffectParamA0,PRID.EffectParamA1,PRID.EffectParamA2,
			}.Select( prid => owner.MotionKnobs[prid] ).ToArray();
			this.effectParamSlotsB = new PRID[]{
				PRID.EffectParamB0,PRID.EffectParamB1,PRID.EffectParamB2,
			}.Select( prid => owner.MotionKnobs[prid] ).ToArray();

			// 初期状態
			this.UpdateEffectParameterSlots();
		}

		/// <summary>
		/// Three slots for page A and three for page B. The bound EffectParamSlots points at one of
		/// these two arrays.
		/// </summary>
		private MotionKnobViewModel[] effectParamSlotsA;
		private MotionKnobViewModel[] effectParamSlotsB;

		/// <summary>
		/// エフェクトが表示中のページ番号が変わった時のパラメータ スロットの内容の更新
		/// </summary>
		private void UpdateEffectParameterSlots()
		{
			// Index 0 selects page A and any other value selects page B. For example, both 1 and 5
			// show page B.
			var idx = this.CurrentEffectPageIndex.Value;
			var eType = (PkEffectType)( idx == 0 ? prmEffectTypeA : prmEffectTypeB ).SelectionEnumValueCode;
			// The effect type must be a key of EffectParamNamesMap, because the next line indexes
			// the map with it.
			Utils.Confirm( EffectTypeSource.EffectParamNamesMap.ContainsKey( eType ) );
			this.EffectParamCaptions = EffectTypeSource.EffectParamNamesMap[eType];
			this.EffectParamSlots = idx == 0 ? effectParamSlotsA : effectParamSlotsB;
			// A new array is built on every call, so the setter receives a new reference each
			// time.
			this.EffectPageIsActives = idx == 0 ?
				new bool[]{ true, false } : new bool[]{ false, true };
		}

		//========================================
		// コマンド バインディング
		//========================================

		/// <summary>
		/// 表示中のエフェクト ページを変更するコマンド
		/// </summary>
		public ICommand SetCurrentEffectPageCommand =>
			this.GetCommand( this.SetCurrentEffectPage, nameof( this.SetCurrentEffectPageCommand ) );

		// 「表示中のエフェクト ページを変更するコマンド」の実装
		private void SetCurrentEffectPage( object intPageIndex )
		{
			// The command parameter is parsed from its string form, so both 1 and "1" work. A
			// non-numeric parameter throws FormatException. The page refresh itself comes from the
			// ValueChanged handler added in Connect.
			var page = int.Parse( intPageIndex.ToString() );
			this.CurrentEffectPageIndex.Value = page;
		}

		//========================================
		// Connect / Disconnect
		//========================================

		public void Connect()
		{
			// A page change and a type change on either page all trigger the same full refresh of
			// captions, slots and page flags.
			this.CurrentEffectPageIndex.ValueChanged += UpdateEffectParameterSlots;
			this.prmEffectTypeA.ValueChanged += UpdateEffectParameterSlots;
			this.prmEffectTypeB.ValueChanged += UpdateEffectParameterSlots;
		}

		public void Disconnect()
		{
			this.CurrentEffectPageIndex.ValueChanged -= UpdateEffectParameterSlots;
			this.prmEffectTypeA.ValueChanged -= UpdateEffectParameterSlots;
			this.prmEffectTypeB.ValueChanged -= UpdateEffectParameterSlots;
		}
	}

	// オシレータ波形Typeパラメータ スロット スタブ
	internal class OscillatorWaveformParameterSlotStub
	{
		/// <summary>
		/// Returns a new array with the fixed selection texts on every access.
		/// </summary>
		public string[] SelectionSourceTexts => new string[]{
			"saw","rect","tri","sine","noise"
		};
	}

	// モーション波形Typeパラメータ スロット スタブ
	public class MotionWaveformParameterSlotStub
	{
		public string[] SelectionSourceTexts => new string[]{
			"linear","stair","corn","shuttle","random"
		};
	}

	// フィルタTypeパラメータ スロット スタブ
	public class FilterTypeParamSlotStub
	{
		public string[] SelectionSourceTexts => new string[]{ "LPF", "HPF" };
		public string DisplayText { get; } = "LPF";
		public int SelectionIndexValue { get; set; }
	}

	// エフェクトTypeパラメータ スロット スタブ
	public class EffectTypeParamSlotStub
	{
		public string DisplayText { get; } = "reverb";
	}

	/// <summary>
	/// パラメータ エディター コア ビューモデル
	/// </summary>
	internal class ParameterEditorCoreViewModel : CustomBindableBase
	{
		//========================================
		// 計算用プロパティ
		//========================================

		private ParameterEditorModel model;
		/// <summary>
		/// Holds one knob view model per entry of the model's MotionKnobModels, keyed by the same
		/// PRID.
		/// </summary>
		public Dictionary<PRID, MotionKnobViewModel> MotionKnobs { get; private set; }
		/// <summary>
		/// This is the model's own SingleKnobModels dictionary, not a copy.
		/// </summary>
		public Dictionary<PRID, ParameterModel> SingleKnobs { get; private set; }

		//========================================
		// バインディング用プロパティ
		//========================================

		/// <summary>
		/// モーションセクション ビューモデル
		/// </summary>
		public MotionSectionViewModel MotionSection { get; private set; }

		/// <summary>
		/// エフェクトセクション ビューモデル
		/// </summary>
		public EffectSectionViewModel EffectSection { get; private set; }

		/// <summary>
		/// モーション波形スコープの幅
		/// </summary>
		public double MotionWaveScopeWidth { get; set; } = 30;
		public double MotionWaveScopeHeight { get; set; } = 30;

		/// <summary>
		/// モーション波形シェイプ ピボット
		/// </summary>
		public PointCollection MotionWaveShapePivots { get; private set; } = new PointCollection();

		//========================================
		// Internal methods
		//========================================

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ParameterEditorCoreViewModel( ParameterEditorModel model )
		{
			this.model = model;
			// MotionKnobs is built before EffectSection because the EffectSectionViewModel
			// constructor reads owner.MotionKnobs.
			this.MotionKnobs = model.MotionKnobModels.ToDictionary(
				kv => kv.Key, kv => new MotionKnobViewModel( this, kv.Value ) );
			this.SingleKnobs = model.SingleKnobModels;
			this.EffectSection = new EffectSectionViewModel( this );

			// 初期状態
			this.UpdateMotionSection();
			this.UpdateMotionWaveShapePivots();
		}

		public void SetCurrentKnob( PRID prid )
		{
			this.model.SetCurrentKnob( prid );
		}

		/// <summary>
		/// モーション セクションの各ボタンの状態を更新する
		/// </summary>
		private void UpdateMotionSection()
		{
			// The previous section is disconnected before it is replaced, so only one section
			// stays subscribed. The null-conditional covers the first call from the constructor.
			var slotOrigin = this.model.CurrentKnobPrid;
			this.MotionSection?.Disconnect();
			this.MotionSection = new MotionSectionViewModel( this.model.MotionKnobModels[slotOrigin] );
			this.MotionSection.Connect();
			this.Notify( nameof( this.MotionSection ) );

			// After this runs, exactly one knob has IsCurrent set to true: the one whose key
			// equals the current PRID.
			this.MotionKnobs.Iter( kv => kv.Value.IsCurrent.Value = (kv.Key == slotOrigin) );
		}

		private void IsAnimating_ValueChanged()
		{
			var state = model.IsAnimating.Value;
			this.MotionKnobs.Values.Iter( mk => mk.SetAnimationState( state ) );
		}

		/// <summary>
		/// モーション波形シェイプ表現ポイントを更新する
		/// </summary>
		private void UpdateMotionWaveShapePivots()
		{
			// Samples are spread evenly across the width, and y is inverted so that a value of 1
			// sits at the top. For example, with 5 samples and a 30 by 30 scope, sample 2 with
			// value 0.25 maps to (15, 22.5). With zero samples the collection stays empty.
			var num = this.model.MotionWaveformShapePoints.Length;
			// A fresh collection is assigned, so the binding sees a new reference when the
			// notification below is raised.
			this.MotionWaveShapePivots = new PointCollection();
			this.MotionWaveShapePivots.Clear();

			for( int i = 0; i < num; i++ )
			{
				var value = this.model.MotionWaveformShapePoints[i];
				var x = ( (double)i / (double)( num - 1 ) ) * this.MotionWaveScopeWidth;
				var y = ( 1 - value ) * this.MotionWaveScopeHeight;
				this.MotionWaveShapePivots.Add( new Point( x, y ) );
			}

			this.Notify( nameof( this.MotionWaveShapePivots ) );
		}

		/// <summary>
		/// バインドを確立する
		/// </summary>
		public void Connect()
		{
			// Knobs and the effect section are connected and model events subscribed, then
			// UpdateMotionSection rebuilds and connects the motion section.
			this.MotionKnobs.Values.Iter( mk => mk.Connect() );
			this.model.IsAnimating.ValueChanged += IsAnimating_ValueChanged;
			this.model.CurrentKnobPridChanged += UpdateMotionSection;
			this.model.MotionWaveformShapeChanged += UpdateMotionWaveShapePivots;
			this.EffectSection.Connect();
			this.UpdateMotionSection();
		}

		/// <summary>
		/// バインドを解除する
		/// </summary>
		public void Disconnect()
		{
			this.MotionKnobs.Values.Iter( mk => mk.Disconnect() );
			this.model.IsAnimating.ValueChanged -= IsAnimating_ValueChanged;
			this.model.CurrentKnobPridChanged -= UpdateMotionSection;
			this.model.MotionWaveformShapeChanged -= UpdateMotionWaveShapePivots;
			this.EffectSection.Disconnect();
			// Disconnects only the section currently held; earlier sections were already
			// disconnected when they were replaced.
			this.MotionSection.Disconnect();
		}
	}
}
