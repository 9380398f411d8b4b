/*
 * Declares the context handed to a tool for one action. The tool reads and sets the action name,
 * title, parameter table, data packet and logbook writer. It calls back into the host for wizards,
 * step-based progress reporting with heartbeats, hooks run on cancel, suspend and resume,
 * transactions over a data packet, a temporary path, and reading or storing user configuration.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Parameters;
using LogManager;

namespace ToolInterfaces
{
	/// <summary>
	/// Summary description for IProcessContext.
	/// </summary>
	public interface IProcessContext
	{
		#region delegates
		/// <summary>
		/// Parameterless void delegate used as the type of the BeforeCancel, OnSuspend and OnResume
		/// hooks; inside this interface the name EventHandler refers to it and hides
		/// System.EventHandler.
		/// </summary>
		public delegate void EventHandler();
		#endregion

		#region Interface à l'outil
		//Propriétés
		string ActionToPerform { get; set;}
        string ProcessTitle { get; set; }
        Hashtable Parameters { get; set;}
		DataPacket DataContext { get; set; }
		#endregion

		#region log
		ILogbookWriter Log { get; set;}
		#endregion

		#region Méthode de communication avec l'outil
        
        IWorkspace App { get; }
        DialogResult RunWizard(string Title, IParameter[] Parameters);
        void AddSteps(string[] StepNames);
        void AddStep(string Name, int TotalTicks);
        void StartStep(int StepNumber);
   		void SetStepProgress(int StepNumber, int Ticks);
        void HeartBeat();
        void CompleteStep(int StepNumber);
        void CompleteStep(int StepNumber, int NextStep);
        void CancelStep(int StepNumber);
        void CancelStep(int StepNumber, int NextStep);
        IProcessContext.EventHandler BeforeCancel { get; set; }
        IProcessContext.EventHandler OnSuspend { get; set; }
        IProcessContext.EventHandler OnResume { get; set; }

        void ActivateTransactions(DataPacket dp);
        void CommitTransactions();
        string GetTemporaryPath();
        void GetUserConfig(IParameter[] Parameters);
        void SetUserConfig(IParameter[] Parameters);
        #endregion
    }
}
