/*
 * Wraps a SynthProgramBankManager built for a parameter editor, loading the initial bank and
 * program during construction and forwarding connect, disconnect and state-data calls unchanged.
 */
using ArcTraxEditor.Impl.Models;
using ArcTraxEditor.Impl.Models.ParameterEditor;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class SynthBankDomainModel
    {
        public SynthProgramBankManager BankManager { get; private set; }

        public SynthBankDomainModel(ParameterEditorModel parameterHost)
        {
            BankManager = new SynthProgramBankManager(parameterHost);

            // The manager has its initial bank and program loaded before Connect or any state call
            // can reach it.
            BankManager.LoadInitialBankAndProgram();
        }

        public void Connect()
        {
            BankManager.Connect();
        }

        public void Disconnect()
        {
            BankManager.Disconnect();
        }

        public byte[] GetStateData()
        {
            return BankManager.GetStateData();
        }

        public bool SetStateData(byte[] bytes)
        {
            // Returns the manager's result as is.
            return BankManager.SetStateData(bytes);
        }
    }
}
