using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using ToolInterfaces;
using Parameters;
using LogManager;

namespace DataToolBox
{
	/// <summary>
	/// The ActionProcess class maintains the execution of an action.
	/// </summary>
	public class ActionProcess : IProcessContext
	{
		public delegate void ProcessQueueEventHandler(ActionProcess a);
		public static event ProcessQueueEventHandler OnProcessAdded;
		public static event ProcessQueueEventHandler OnProcessRemoved;
		public static event ProcessQueueEventHandler OnProcessStatusChanged;
		public static event ProcessQueueEventHandler OnProcessProgressChanged;
		public delegate void EndOfThreadHandler();

		public Action ActionToProcess; // The action linked to the process
		public IDataManager myManager; // The IDataManager instance to use when performing the tool
		public LogbookWriter LogWriter; // A log recorder
		public ArrayList Steps; // List of the successive steps of the action
		private Thread Worker;
		private ITool ToolAtWork;
		private int TotalTicks; // Sum of all the steps - Used to build the progress indicator
		public ExecutionStatus Status; // This is the status of the action - one of the ExecutionStatus enumerators
		public int GlobalProgress; // A number from 0 to 100 indicating the progress of the action
		public TimeSpan RemainingTime; // Remaining execution time
		public DateTime StartTime; // Start time of the action
		public DateTime EndTime; // End time of the action
		public Parameters.IParameter[] WizardParameters;
		public ActionProcess PreviousProcess;
		public ArrayList NextProcesses;
		public Form myForm;
		private System.Timers.Timer TicTac; // TicTac counter
		TransactionManager myTransactions;
		Hashtable myConfigSet;
		IWorkspace myWorkspace;

		protected static void RaiseProcessAdded(ActionProcess p)
		{
			ProcessQueueEventHandler h = OnProcessAdded;
			if (h != null) h(p);
		}
		protected static void RaiseProcessRemoved(ActionProcess p)
		{
			ProcessQueueEventHandler h = OnProcessRemoved;
			if (h != null) h(p);
		}
		protected static void RaiseProcessStatusChanged(ActionProcess p)
		{
			ProcessQueueEventHandler h = OnProcessStatusChanged;
			if (h != null) h(p);
		}
		protected static void RaiseProcessProgressChanged(ActionProcess p)
		{
			ProcessQueueEventHandler h = OnProcessProgressChanged;
			if (h != null) h(p);
		}

		#region IProcessContext members

		private Hashtable _Parameters;
		public virtual Hashtable Parameters
		{
			set{ _Parameters = value; }
			get{ return _Parameters; }
		}
		private DataPacket _DataContext;
		public virtual DataPacket DataContext
		{
			set { _DataContext = value ;}
			get { return _DataContext; }
		}
		public virtual ILogbookWriter Log
		{
			get {return LogWriter;}
			set{;}
		}
		public virtual string ActionToPerform
		{
			get { return ActionToProcess.Name;}
			set{;}
		}
		public virtual string ProcessTitle
		{
			get
			{
				string pTitle = "";
                string title = null;

				if (DataContext.Items.Count > 0)
				{
					foreach (XmlNode n in DataContext.Items)
					{
						if ( n.Attributes["NAME"] != null && !string.IsNullOrEmpty(n.Attributes["NAME"].Value))
							title = n.Attributes["NAME"].Value;
						else title = n.Attributes["ID"].Value;
						if (pTitle == "") pTitle = title;
						else pTitle += ","+title;
					}
				}
				else pTitle = "No Name";
				return string.Format("{0} \"{1}\"", ActionToProcess.Description, pTitle);
			}
			set{;}
		}
		public virtual IWorkspace App
		{
			get{ return myWorkspace; }
		}
		public virtual IProcessContext.EventHandler BeforeCancel { get; set; }
		public virtual IProcessContext.EventHandler OnSuspend { get; set; }
		public virtual IProcessContext.EventHandler OnResume { get; set; }
		#endregion


		#region utility properties. not part of the iinterface

		/// <summary>
		/// Get the data that were defined in the action wizard before the action was submitted
		/// </summary>
		public DataPacket OriginalDataContext
		{
			get
			{
				if (myTransactions != null)
					return myTransactions.OriginalData;
				else return null;
			}
		}
		public TransactionInfo[] Transactions
		{
			get
			{
				if (myTransactions != null)
					return (TransactionInfo[]) myTransactions.TransactionsInfoList.ToArray(typeof(TransactionInfo));
				else return null;
			}
		}
		#endregion

		static int NumberOfActionsInProcess = 0;
		public static ArrayList Processes = new ArrayList();
		public static int ProcessNumber;

		// Constructor
		public ActionProcess(Action Act, IWorkspace wrkspc)
		{
			Hashtable h = null;

			ProcessNumber++;
			ActionToProcess = Act;
			ToolAtWork = Act.Owner.CreateInstance();
			Steps = new ArrayList();
			GlobalProgress = 0;
			Status = ExecutionStatus.Ready;
			Parameters = null;
			DataContext = null;
			NextProcesses = new ArrayList();
			PreviousProcess = null;

			myManager = wrkspc.DatabaseManager;
			myWorkspace = wrkspc;
			LogWriter = new LogbookWriter();
			if (wrkspc.IsInCommandLineMode)
			{
				LogWriter.OutputToConsole = true;
				LogWriter.SetQuietMode(true);
			}
			LogWriter.ActionName = Act.Name + "_" + ProcessNumber.ToString();
			LogWriter.Author = Act.Owner.Name;

			TicTac = new System.Timers.Timer(1000.0);
			TicTac.Elapsed += new ElapsedEventHandler(this.TicTacEvent);

			h = wrkspc.UserProfileForTools;
			if (h != null)
			{
				if (h.ContainsKey(Act.Owner.Name))
					myConfigSet = (Hashtable) h[Act.Owner.Name];
			}

			Processes.Add(this);
		}

		/// <summary>
		/// Opens a modal dialog box allowing the user to fill in all the parameters of the action
		/// in a wizard style fashion
		/// </summary>
		/// <param name="Title"></param>
		/// <param name="Parameters"></param>
		public virtual DialogResult RunWizard(string Title, IParameter[] Parameters)
		{
            DialogResult res = myWorkspace.RunActionWizard(Title, new ArrayList(Parameters));
			WizardParameters = new IParameter[Parameters.Length];
			uint i = 0;
			foreach (IParameter p in Parameters)
			{
				WizardParameters[i] = (IParameter)((ICloneable)p).Clone();
				i++;
			}
			return res;
		}

		/// <summary>
		/// Add one or several steps to the action process (call this function if you don't know what's the total # of ticks in your process)
		/// Each step needs to be run manually. Calling this function just creates a stack of steps for the process.
		/// </summary>
		/// <param name="StepNames"></param>
		public virtual void AddSteps(string[] StepNames)
		{
			Step s = null;
			foreach (string name in StepNames)
			{
				s = new Step();
				s.Name = name;
				TotalTicks += s.TotalTicks;
				Steps.Add(s);
			}
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}

		/// <summary>
		/// Add a new step to the process (call this function if you know what's the total # of ticks in the process
		/// <param name="Name"></param>
		/// <param name="TotalTicks"></param>
		/// </summary>
		public virtual void AddStep(string Name, int TotalTicks)
		{
			Step s = new Step();
			s.Name = Name;
			s.TotalTicks = TotalTicks;
			this.TotalTicks += TotalTicks;
			Steps.Add(s);
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}

		/// <summary>
		/// Mark steps as started. An action is usually a series of successive steps.
		/// Call this function before you actualy run the step. This way the progress
		/// log file can be updated, thus allowing the user to monitor the execution
		/// of the action.
		/// </summary>
		/// <param name="StepNumber">Indicate here the number of the step to mark as started (From 1 to the total number of steps)</param>
		public virtual void StartStep(int StepNumber)
		{
			Step s = null;

			if (StepNumber < 1 || StepNumber > Steps.Count)
				return;
			s = (Step)Steps[StepNumber-1];
			if (s.Status == ExecutionStatus.Running)
				return;
			s.Ticks = 1;
			s.Status = ExecutionStatus.Running;
			s.StartTime = DateTime.Now;
			Log.WriteInfo(String.Format("Starting step {0}...", s.Name));
			UpdateMainProgress();
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}

		/// <summary>
		/// Indicate, within a step, the number of ticks that already went by. Ticks are the unit in which you
		/// divide your process. If you have 4 file copies to perform, it would be a good idea to define as many ticks
		/// for your step as you have files to copy.
		/// </summary>
		/// <param name="StepNumber"></param>
		/// <param name="Ticks"></param>
		public virtual void SetStepProgress(int StepNumber, int Ticks)
		{
			Step s = null;

			if (StepNumber < 1 || StepNumber > Steps.Count)
				return;
			s = (Step)Steps[StepNumber-1];
			if (s.Status != ExecutionStatus.Running)
				return;
			if (Ticks < 0)
				s.Ticks = 0;
			else
			{
				if (Ticks > s.TotalTicks)
					s.Ticks = s.TotalTicks;
				else
					s.Ticks = Ticks;
			}
			UpdateMainProgress();
			RaiseProcessProgressChanged(this);
		}

		/// <summary>
		/// Mark a step as completed. An action is usually a series of successive steps.
		/// Call this function after the step is completed. This way the progress
		/// log file can be updated, thus allowing the user to monitor the execution
		/// of the action.
		/// </summary>
		/// <param name="StepNumber"></param>
		public virtual void CompleteStep(int StepNumber)
		{
			Step s = null;

			if (StepNumber < 1 || StepNumber > Steps.Count)
				return;
			s = (Step)Steps[StepNumber-1];
			if (s.Status != ExecutionStatus.Running)
				return;

			s.Ticks = s.TotalTicks;
			s.Status = ExecutionStatus.Completed;
			s.EndTime = DateTime.Now;
			Log.WriteInfo(String.Format("Step {0} is completed", s.Name));
			UpdateMainProgress();
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}
		/// <summary>
		/// Mark a step as completed and start the next one. An action is usually a series of successive steps.
		/// Call this function after the step is completed. This way the progress
		/// log file can be updated, thus allowing the user to monitor the execution
		/// of the action.
		/// </summary>
		/// <param name="StepNumber"></param>
		/// <param name="NextStep"></param>
		public virtual void CompleteStep(int StepNumber, int NextStep)
		{
			this.CompleteStep(StepNumber);
			this.StartStep(NextStep);
		}
		/// <summary>
		/// Cancel a step. This step will be marked as completed (because no other action is possible)
		/// but w/ an error status
		/// </summary>
		/// <param name="StepNumber"></param>
		public virtual void CancelStep(int StepNumber)
		{
			Step s = null;

			if (StepNumber < 1 || StepNumber > Steps.Count)
				return;
			s = (Step)Steps[StepNumber-1];
			if (s.Status != ExecutionStatus.Running)
				return;

			s.Ticks = s.TotalTicks;
			s.Status = ExecutionStatus.Cancelled;
			s.EndTime = DateTime.Now;
			Log.WriteWarning(String.Format("Step {0} is cancelled", s.Name));
			UpdateMainProgress();
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}

		/// <summary>
		/// Cancel a step and run the next one.
		/// </summary>
		/// <param name="StepNumber"></param>
		/// <param name="NextStep"></param>
		public virtual void CancelStep(int StepNumber, int NextStep)
		{
			this.CancelStep(StepNumber);
			this.StartStep(NextStep);
		}

		/// <summary>
		/// Update the main progress indicator of the action. This function should be called very often
		/// by the action in order to provide an indication that the curcuit is not dead.		
		/// </summary>
		public virtual void HeartBeat()
		{
			GlobalProgress = (GlobalProgress % 100);
			GlobalProgress += 1;
			RemainingTime = DateTime.Now.Subtract(StartTime);
			RaiseProcessProgressChanged(this);
		}

		/// <summary>
		/// Create a subdirectory to store all temporary files. Returns the path to this directory
		/// </summary>
		/// <returns></returns>
		public virtual string GetTemporaryPath()
		{
			string s = System.IO.Path.GetTempPath()+"\\"+LogWriter.ActionName;
			if (!Directory.Exists(s))
				Directory.CreateDirectory(s);
			return s;
		}

		/// <summary>
		/// Initializes the action's transaction manager and binds the original data items to the specified datapacket.
		/// </summary>
		/// <param name="dp"></param>
		public virtual void ActivateTransactions(DataPacket dp)
		{
			if (myTransactions != null)
				myTransactions.BindToItems(dp);
		}
		/// <summary>
		/// Performs all the data transactions that occurred while the action was processed.
		/// </summary>
		public virtual void CommitTransactions()
		{
			if(!ActionToProcess.ReadOnly)
			{
				AddStep("Commit data transactions", Convert.ToInt32(myTransactions.NumberOfTransactions));
				Log.WriteInfo(string.Format("{0} transaction(s) to commit", myTransactions.NumberOfTransactions));
				StartStep(Steps.Count);
				myTransactions.Commit();
				myWorkspace.RefreshAll();
				CompleteStep(Steps.Count);
			}
		}
		/// <summary>
		/// Fill in the parameters needed by the action with the last value the user entered for this action.
		/// Use this fucntion to initialize your parameters before running the wizard.
		/// </summary>
		/// <param name="Parameters"></param>
		public virtual void GetUserConfig(IParameter[] Parameters)
		{
			if (myConfigSet != null)
				ParametersManager.RestoreParameterValue(Parameters, myConfigSet);
		}
		/// <summary>
		/// Save the parameters modified by the user in order to reuse them later.
		/// Use this function to keep track of the parameters entered by the user as you're
		/// gathering parameters
		/// </summary>
		/// <param name="Parameters"></param>
		public virtual void SetUserConfig(IParameter[] Parameters)
		{
			if(myConfigSet == null)
			{
				myConfigSet = new Hashtable();
				myWorkspace.UserProfileForTools[ActionToProcess.Owner.Name] = myConfigSet;
			}
			ParametersManager.BackupParameterValue(Parameters, myConfigSet);
		}
		/// <summary>
		/// Update all the items that are in the Steps lists and which are in "running" status.
		/// The main action's position is also updated accordingly.
		/// </summary>
		private void UpdateMainProgress() 
		{
			int T = 0;
			foreach (Step s in Steps)
				T += s.Ticks;
			if (TotalTicks > 0)
			{
				GlobalProgress = (int) Math.Round((double)(T*100/TotalTicks));
				// Calculate remaining time
				TimeSpan dt = DateTime.Now.Subtract(StartTime);
				if (T <= 0)
					return;
				double RemainingSec = dt.TotalSeconds*(TotalTicks-T)/T;
				RemainingTime = TimeSpan.FromSeconds(RemainingSec);
			}
		}
		/// <summary>
		/// Check all the steps to see if they are all completed
		/// Log some warnings if they aren't
		/// </summary>
		private void CheckSteps()
		{
			foreach(Step s in Steps)
			{
				if (s.Status == ExecutionStatus.Ready)
				{
					Log.WriteWarning(String.Format("Step {0} has not run", s.Name));
					s.Status = ExecutionStatus.NotRun;
					s.EndTime = s.StartTime;
                }
				if(s.Status == ExecutionStatus.Running || s.Status == ExecutionStatus.Paused)
				{
					Log.WriteWarning(String.Format("Step {0} was still running when action ended.", s.Name));
					s.EndTime = DateTime.Now;
					s.Status = ExecutionStatus.Cancelled;
				}
			}
		}
		/// <summary>
		/// Resets the ticks and the status of all the steps which are supposed to be run by the action.
		/// </summary>
		private void ResetAllSteps()
		{
			foreach (Step s in Steps)
			{
				s.Ticks = 0;
				s.Status = ExecutionStatus.Ready;
				s.StartTime = new DateTime(0);
			}
		}
		/// <summary>
		/// Complete the action
		/// </summary>
		private void Complete(ExecutionStatus status)
		{
			Log.WriteInfo(String.Format("Action execution is terminated. Status is {0}.", ActionProcess.StatusLabel(status)));
			TicTac.Stop();
			Status = status;
			GlobalProgress = 100;
			EndTime = DateTime.Now;
			CheckSteps();
			NumberOfActionsInProcess--;
			UpdateMainProgress();
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}
		/// <summary>
		/// This event is activated each time the TicTac second counter reaches "1"
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="e"></param>
		private void TicTacEvent(object obj, ElapsedEventArgs e) 
		{
			if (ActionToProcess.IsPermanent)
				HeartBeat();
			else UpdateMainProgress();
		}
		/// <summary>
		/// The core of the action's execution. This function is called by the thread which runs the action's code
		/// </summary>
		private void Action_DoWork()
		{
			ExecutionResult Res;
			GeneralManager gm = null;
			bool stopped = false;

			if (ToolAtWork != null)
			{
				Res = ExecutionResult.Cancelled;

				//performing the action
				try
				{
					Status = ExecutionStatus.Running;
					if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
					Res = ToolAtWork.PerformAction(this);
				}
				catch(ThreadAbortException)
				{
                    Thread.ResetAbort();
                    stopped = true;
				}
				catch(Exception e)
				{
					Log.WriteError("MADCAT has catched the following exception produced by the tool : " + e.Message);
					Res = ExecutionResult.Failed;
				}

				if (stopped)
				{
					// Stop has ended the action already
				}
				else if (Res == ExecutionResult.Successfull)
				{
					CommitTransactions();
					Complete(ExecutionStatus.Completed);
				}
				else if (Res == ExecutionResult.Cancelled)
					Complete(ExecutionStatus.Cancelled);
				else
					Complete(ExecutionStatus.Failed);
				gm = (GeneralManager)myManager;
				gm.EndUserOperation();
				RunNextProcesses();
            }
		}
		/// <summary>
		/// Called when an exception with an invalid transaction was caught (usually while trying to commit transactions)
		/// Exception is catched in the TransactionManager class.
		/// </summary>
		/// <param name="e"></param>
		private void TransactionErrorHandler(TransactionErrorArgs e)
		{
			Log.WriteError(e.Text);

		}
		private static bool CheckCompatibility(ActionProcess p1, ActionProcess p2)
		{
			if (p1 == p2)
				return true;
                if ((p1.DataContext == p2.DataContext) && !p1.ActionToProcess.ReadOnly && !p2.ActionToProcess.ReadOnly)
				return false;
			if (p1.ActionToProcess == p2.ActionToProcess)
			{
				if (!p1.ActionToProcess.IsReentrant)
					return false;
			}
			else
			{
				if (p1.ActionToProcess.GlobalIncompatibilities.Contains(p2.ActionToProcess.Name))
					return false;
				if (p2.ActionToProcess.GlobalIncompatibilities.Contains(p1.ActionToProcess.Name))
					return false;
				if (p1.DataContext == p2.DataContext)
				{
					if (p1.ActionToProcess.LocalIncompatibilities.Contains(p2.ActionToProcess.Name))
						return false;
					if (p2.ActionToProcess.LocalIncompatibilities.Contains(p1.ActionToProcess.Name))
						return false;
				}
			}
				
			return true;
		}
		/// <summary>
		/// Start the processes that depend on this action.
		/// </summary>
		private void RunNextProcesses()
		{
			if (NextProcesses.Count > 0)
			{
				foreach (ActionProcess p in NextProcesses)
				{
					if (p.Status == ExecutionStatus.Ready)
						p.Run();
				}
			}
		}
		/// <summary>
		/// Called when a transaction sequence is successfully completed.
		/// </summary>
		/// <param name="nbCommited"></param>
		private void CommitProgressHandler(int nbCommited)
		{
			SetStepProgress(Steps.Count, nbCommited);
		}


		///<summary>
		///Put the current process in the execustion queue. Processes won't actualy be executed until
		/// they reach the top of the stack
		/// </summary>
		public static void ScheduleProcess(ActionProcess prcs)
		{
			ActionProcess p, r = null;
            bool Found = false;
            InitResult Res;

			prcs.Log.WriteInfo("Initializing the action");
			prcs.Steps.Clear();
			prcs.TotalTicks = 0;
			prcs.myForm = new ProcessDetail(prcs);
			prcs.myForm.Show();
			prcs.myForm.Visible = false;
            try
            {
                Res = prcs.ToolAtWork.InitializeAction(prcs);
            }
            catch (Exception e)
            {
                prcs.Log.ShowError("MADCAT has catched the following exception produced by the tool : " + e.Message,
                    null, String.Format("Source={0}\r\nStack={1}", e.Source,e.StackTrace));
                Res = InitResult.Abort;
            }
			if (Res == InitResult.Abort)
			{
				prcs.Log.WriteInfo("Action is aborted");
				prcs.Status = ExecutionStatus.Failed;
			}
			else if (Res == InitResult.Stop)
			{
				prcs.Log.WriteInfo("Action is terminated");
				prcs.Status = ExecutionStatus.Cancelled;
			}
			else if (Res == InitResult.Schedule)
			{
				r = (ActionProcess) prcs.ToolAtWork.RunAfter;
				if (r != null)
				{
					r.NextProcesses.Add(prcs);
					prcs.PreviousProcess = r;
					prcs.Log.WriteInfo("Tool required the action to be schedule after \"" + r.ActionToProcess.Name + "\"");
					RaiseProcessAdded(prcs);
				}
			}
			else
			{
				for (int i = Processes.Count-1; i >= 0 && Found == false; i--)
				{
					p = (ActionProcess)Processes[i];
					if (p.Status == ExecutionStatus.Ready || p.Status == ExecutionStatus.Paused || p.Status == ExecutionStatus.Running)
					{
						if (!CheckCompatibility(prcs, p))
						{
							p.NextProcesses.Add(prcs);
							prcs.PreviousProcess = p;
							Found = true;
						}
					}
				}
				RaiseProcessAdded(prcs);
				prcs.Log.WriteInfo("Action is ready to run.");
				if (!Found)
					prcs.Run();
			}
		}

		/// <summary>
		/// Stop the action and set the current progress of all steps to an appropriate value 
		/// This function should really be named "AbortProcess")
		/// </summary>
		public void Stop()
		{
			if (BeforeCancel != null)
			{
				Log.WriteInfo("Cancel signal sent to action");
				BeforeCancel();
			}
			TicTac.Stop();
            EndTime = DateTime.Now;

            if (ActionToProcess.IsPermanent)
            {
                Status = ExecutionStatus.Completed;
                Log.WriteWarning("Action stopped");
            }
            else
            {
                Worker.Abort();
                Status = ExecutionStatus.Cancelled;
                Log.WriteWarning("Action cancelled");
                CheckSteps();
                UpdateMainProgress();
            }

			if (myTransactions.NumberOfTransactions > 0)
			{
				if ( LogWriter.Confirm("This action has performed data transactions before being cancelled. Do you want to commit them to your database ?\nIf you reply 'cancel' all data transactions will be lost.") == DialogResult.OK)
					CommitTransactions();
			}
			NumberOfActionsInProcess--;
			if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
		}

		/// <summary>
		/// Takes the action back to running state after it has been suspended
		/// </summary>
		public void Resume()
		{
			if (Status == ExecutionStatus.Paused)
			{
				if (OnResume != null)
				{
					Log.WriteInfo("Resume signal sent to action");
					OnResume();
				}
				TicTac.Start();
				Log.WriteInfo("Action resumed");
				Status = ExecutionStatus.Running;
				UpdateMainProgress();
				if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
			}
		}

		/// <summary>
		/// Suspend the execution of the current action
		/// </summary>
		public void Pause()
		{
			if (Status == ExecutionStatus.Running)
			{
				if (OnSuspend != null)
				{
					Log.WriteInfo("Suspend signal sent to action");
					OnSuspend();
				}
				TicTac.Stop();
				Log.WriteInfo("Action suspended");
				Status = ExecutionStatus.Paused;
				UpdateMainProgress();
				if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
			}
		}

		/// <summary>
		/// Restart the action.
		/// </summary>
		public void Restart()
		{
			if (Status == ExecutionStatus.Running || Status == ExecutionStatus.Paused)
				Stop();
			Run();
		}

		public void Run()
		{
            GeneralManager gm = null;
			Worker = new Thread(new ThreadStart(this.Action_DoWork));
			TicTac.Start();
			Status = ExecutionStatus.Ready;
			GlobalProgress = 0;
			NumberOfActionsInProcess++;

			myTransactions = new TransactionManager(myManager);
			myTransactions.IsAccessGranted += new DataToolBox.TransactionManager.AccessRightsHandler(myWorkspace.IsAccessGranted);
			myTransactions.OriginalData = (DataPacket)DataContext.Clone();
			myTransactions.ErrorOccured += new DataToolBox.TransactionManager.ErrorHandler(TransactionErrorHandler);
			myTransactions.CommitedOneTransaction += new DataToolBox.TransactionManager.CommitProgressHandler(this.CommitProgressHandler);
			myTransactions.BindToItems(DataContext);
			myTransactions.AuthorizedTransactions = TransactionTypes.All;

			ResetAllSteps();
			if (ActionToProcess.ShowProgressWindow)
				((ProcessDetail)myForm).Invoke(new ProcessDetail.FocusHandler(((ProcessDetail)myForm).ShowDetails));

			// The first operation would be obtaining the description for the title
			gm = (GeneralManager)myManager;
			gm.StartUserOperation("Perform " + ProcessTitle);
			Log.WriteInfo("Action is started");
			StartTime = DateTime.Now;
			// Launch the thread to run the tool
			if (ActionToProcess.CanRunBackground)
			{
				Worker.Start();
			}
			else
			{
				Status = ExecutionStatus.Running;
				if (!myWorkspace.IsInCommandLineMode) RaiseProcessStatusChanged(this);
                ExecutionResult Res = ExecutionResult.Failed;
                try
                {
                    Res = ToolAtWork.PerformAction(this);
                }
                catch (Exception e)
                {
                    Log.WriteError("MADCAT has catched the following exception produced by the tool : " + e.Message);
                }
                if (Res == ExecutionResult.Successfull)
                {
                    CommitTransactions();
                    Complete(ExecutionStatus.Completed);
                }
                else if (Res == ExecutionResult.Cancelled)
                    Complete(ExecutionStatus.Cancelled);
                else
                    Complete(ExecutionStatus.Failed);
                gm.EndUserOperation();
                RunNextProcesses();
            }
		}

		/// <summary>
		/// convert the status to a user friendly string
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string StatusLabel(ExecutionStatus s)
		{
			switch (s)
			{
				case ExecutionStatus.Ready:
					return "Ready";
				case ExecutionStatus.Paused:
					return "Paused";
				case ExecutionStatus.Running:
					return "Running";
				case ExecutionStatus.Completed:
					return "Completed";
				case ExecutionStatus.Failed:
					return "Failed";
				case ExecutionStatus.Cancelled:
					return "Cancelled";
				case ExecutionStatus.NotRun:
					return "Not run";
				default:
					return "";
			}
		}

		/// <summary>
		/// Remove a process from the execution queue
		/// </summary>
		/// <param name="prcs"></param>
		public static void RemoveFromQueue(ActionProcess prcs)
		{
			if (prcs != null)
			{
				if (prcs.PreviousProcess != null)
				{
					prcs.PreviousProcess.NextProcesses.Remove(prcs);
					if (prcs.NextProcesses != null)
					{
						prcs.PreviousProcess.NextProcesses.AddRange(prcs.NextProcesses);
						foreach (ActionProcess p in prcs.NextProcesses)
						{
							p.PreviousProcess = prcs.PreviousProcess;
						}
					}
				}
				RaiseProcessRemoved(prcs);
				prcs.Log.WriteInfo("Action has been removed from queue.");
				Processes.Remove(prcs);
				IDisposable d = prcs as IDisposable;
				if (d != null)
					d.Dispose();
			}

		}

	}
}
