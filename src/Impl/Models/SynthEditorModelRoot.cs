/*
 * Builds the editor's three models around one host handler, creating the parameter editor first
 * because the keyboard and bank models take it. Connect and Disconnect forward only to the
 * parameter editor and bank models, in the same order.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Impl.Models.ParameterEditor;
using ArcTraxEditor.Impl.Models.ProgramBank;

namespace ArcTraxEditor.Impl.Models
{
	//*******************************************************

	internal class SynthEditorModelRoot
	{
		public ParameterEditorModel ParamEditorModel { get; }
		public SynthBankDomainModel BankDomainModel { get; }
		public ScreenVirtualKeyboardModel ScreenKeyboardModel { get; }

		public SynthEditorModelRoot(IAxmEditorHostHandler hostHandler)
		{
			ParamEditorModel = new ParameterEditorModel(hostHandler);
			ScreenKeyboardModel = new ScreenVirtualKeyboardModel(ParamEditorModel, hostHandler);
			BankDomainModel = new SynthBankDomainModel(ParamEditorModel);
		}

		public void Connect()
		{
			ParamEditorModel.Connect();
			BankDomainModel.Connect();
		}

		public void Disconnect()
		{
			ParamEditorModel.Disconnect();
			BankDomainModel.Disconnect();
		}
	}
}
