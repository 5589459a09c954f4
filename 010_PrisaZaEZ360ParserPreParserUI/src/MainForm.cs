/*
 * The main window drives a background parser: every menu item and toolbar button goes through one
 * click handler that initializes, starts or stops the parser, clears the lists, shows or edits the
 * configuration, or exits. Parser work runs on thread-pool tasks, and results come back to the
 * controls through Invoke. SetControlState is the one place that enables buttons, sets the status
 * text and starts or stops the one-second statistics timer. Log lines arrive from a log manager
 * event and are coloured by level. Configuration and repository events refill their own lists and
 * put a count badge on tabs that are not in view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Modules;
using NLog;

namespace PrisaZa.EZ360Parser.PreParserUI
{
	public partial class MainForm : Form
	{
		#region Constants and Variables
		/// <summary>
		/// Number of entries asked of the log manager once during construction, before watching for
		/// new entries begins.
		/// </summary>
		private const int InitialReadLogsCount = 1000;
		private readonly ServiceLogsManager logsManager;
		private readonly Logger _logger;

		/// <summary>
		/// Fetched once with EventModule.GetInstance; the configuration and repository handlers are
		/// attached to this object, not to the parser process itself.
		/// </summary>
		private readonly EventModule _eventModule;
		/// <summary>
		/// Null until the first Initialize. Later initializations reuse this same instance through
		/// Reinitialize instead of creating a new one.
		/// </summary>
		private MainProcess _mainProcess;
		#endregion


		#region Properties
		/// <summary>
		/// Uses the AssemblyTitleAttribute when it exists and is non-empty. Otherwise it falls back
		/// to the CodeBase file name without its extension; for example, a CodeBase ending in
		/// PreParserUI.exe gives PreParserUI.
		/// </summary>
		public string AssemblyTitle
		{
			get
			{
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0)
				{
					var titleAttribute = (AssemblyTitleAttribute)attributes[0];
					if (!string.IsNullOrEmpty(titleAttribute.Title))
					{
						return titleAttribute.Title;
					}
				}

				return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
			}
		}

		/// <summary>
		/// Gives the four-part assembly version, which MainForm_Load shows in the status strip
		/// after the word "version".
		/// </summary>
		public string AssemblyVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}
		#endregion


		#region Constructor
		/// <summary>
		/// The logger and event module are set first and InitializeComponent runs next. The log
		/// manager is built only after that, so lvLogs already exists before any new-log callback
		/// can reach AddLogs.
		/// </summary>
		public MainForm()
		{
			this._logger = LogManager.GetCurrentClassLogger();
			this._eventModule = EventModule.GetInstance();

			this.InitializeComponent();

			this.logsManager = new ServiceLogsManager();
			this.InitializeLogManager();
		}
		#endregion


		#region Form Events Handlers
		/// <summary>
		/// Disposes the designer components, then the base form, then the parser process if one was
		/// ever created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);

			if (this._mainProcess != null)
			{
				this._mainProcess.Dispose();
			}
		}

		/// <summary>
		/// Replaces the designer caption with the assembly title and starts in the Initial state,
		/// where only Initialize is enabled.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			this.Text = this.AssemblyTitle;
			this.tsslVersion.Text = $@"version {this.AssemblyVersion}";
			this.SetControlState(ControlState.Initial);
		}

		/// <summary>
		/// Refuses to close while the process reports IsProcessing, so the user must Stop first. A
		/// null process counts as idle because the null-conditional yields null, which is not equal
		/// to true.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this._mainProcess?.IsProcessing == true)
			{
				MessageBox.Show(this, @"Parser is still working.", this.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Branches by comparing the sender reference against each item. Where a menu item and a
		/// toolbar button are both checked, they lead to the same action. A sender that matches no
		/// branch does nothing.
		/// </summary>
		private void MenuItem_Click(object sender, EventArgs e)
		{
			if (sender == this.miConfigShow)
			{
				this.ShowConfigFile();
			}
			else if ((sender == this.miConfigEdit) ||
				(sender == this.tsbConfigEdit))
			{
				this.EditConfigFile();
			}
			else if ((sender == this.miInitialize) ||
				(sender == this.tsbInitialize))
			{
				this.InitializeParser();
			}
			else if ((sender == this.miStart) ||
				(sender == this.tsbStart))
			{
				this.StartParser();
			}
			else if ((sender == this.miStop) ||
				(sender == this.tsbStop))
			{
				this.StopParser();
			}
			else if ((sender == this.miClearLogs) ||
				(sender == this.tsbClearLogs))
			{
				this.ClearLogs();
			}
			else if ((sender == this.miClearErrors) ||
				(sender == this.tsbClearErrors))
			{
				this.ClearErrors();
			}
			else if ((sender == this.miAbout) ||
				(sender == this.tsbAbout))
			{
				new AboutBox().ShowDialog(this);
			}
			else if ((sender == this.miExit) ||
				(sender == this.tsbExit))
			{
				// Application.Exit raises FormClosing, so exiting this way is also refused while
				// the parser is working.
				Application.Exit();
			}
		}

		/// <summary>
		/// Runs on a thread-pool task started by OnNewLogsSaved. Items are built off the UI thread,
		/// and only the AddRange and the scroll are marshalled. The IsDisposed check stops it from
		/// invoking on a form that has already closed.
		/// </summary>
		private void AddLogs(IEnumerable<string> logs)
		{
			if (this.IsDisposed)
			{
				return;
			}

			var newLogs = new List<ListViewItem>();

			foreach (var log in logs)
			{
				// The level is found by substring, and the first match wins in the order INFO,
				// WARN, TRACE, ERROR, FATAL; a line containing both ERROR and INFO is therefore
				// black. A line matching none keeps Color.Empty, so the list's own text colour
				// applies.
				Color foreColor = default;

				if (log.Contains("INFO"))
				{
					foreColor = Color.Black;
				}
				else if (log.Contains("WARN"))
				{
					foreColor = Color.Orange;
				}
				else if (log.Contains("TRACE"))
				{
					foreColor = Color.Green;
				}
				else if (log.Contains("ERROR"))
				{
					foreColor = Color.Red;
				}
				else if (log.Contains("FATAL"))
				{
					foreColor = Color.DarkRed;
				}

				var lviItem = new ListViewItem(new[] { log }) { ForeColor = foreColor };
				newLogs.Add(lviItem);
			}

			// Marshals only when there is something to add. With an empty batch, the index Count -
			// 1 in the scroll step could be -1.
			if (logs.Any())
			{
				this.Invoke(new Action(() =>
				{
					this.lvLogs.Items.AddRange(newLogs.ToArray());

					// Scrolls so that the newest appended entry stays in view.
					this.lvLogs.Items[this.lvLogs.Items.Count - 1].EnsureVisible();
				}));
			}
		}
		#endregion


		#region MainProcess Event Handlers
		/// <summary>
		/// The handler is attached to the event module, and all its work runs inside Invoke because
		/// lvConfig and the tab are UI controls. Each setting is traced first, then the list is
		/// rebuilt with one row per setting.
		/// </summary>
		private void MainProcess_ConfigurationLoaded(object sender, ParserConfigEventArgs args)
		{
			this.Invoke(new Action(() =>
			{
				var configuration = args.Config;

				this._logger.Trace($"PROCESS ID: {configuration.ProcessID}");
				this._logger.Trace($"ACTIVE PARSER: {configuration.ParserType}");
				// Connection strings are traced as "***" when set and as an empty string when
				// unset, so their values do not reach the trace log.
				this._logger.Trace($"OBJECTS CONNECTION STRING: {(string.IsNullOrEmpty(configuration.ObjectsConnectionString) ? string.Empty : "***")}");
				this._logger.Trace($"OBJECTS COMMUNICATION STRING: {(string.IsNullOrEmpty(configuration.CommunicationConnectionString) ? string.Empty : "***")}");
				this._logger.Trace($"TIMER INTERVAL [ms]: {configuration.TimerInterval}");
				this._logger.Trace($"DATABASE TIMEOUT [s]: {configuration.DatabaseTimeout}");
				this._logger.Trace($"DATABASE TIMEOUT INTERVAL [s]: {configuration.DatabaseTimeoutInterval}");
				this._logger.Trace($"DELAY AFTER DATABASE ERROR [s]: {configuration.DelayAfterDatabaseError}");
				this._logger.Trace($"ROWS: {configuration.Rows}");
				this._logger.Trace($"DELAY DELETE NOT SERVED TRANSACTIONS [h]: {configuration.DelayDeleteNotServedTransaction}");
				this._logger.Trace($"WEBSERVICE (TRANSACTIONS): {configuration.TransactionWebservice}");
				this._logger.Trace($"WEBSERVICE (ACTIONS): {configuration.ActionWebservice}");
				this._logger.Trace($"WEBSERVICE (CASH OPER.): {configuration.CashOperationWebservice}");
				this._logger.Trace($"WEBSERVICE (TIME CLOCKS): {configuration.TimeClockWebservice}");
				this._logger.Trace($"WEBSERVICE (DATA): {configuration.DataWebservice}");
				this._logger.Trace($"WEBSERVICE (REPORTS): {configuration.ReportWebservice}");
				this._logger.Trace($"SENDER TIME INTERVAL [ms]: {configuration.SenderTimerInterval}");
				this._logger.Trace($"MAX ROWS TO SEND: {configuration.MaxRowsToSend}");
				this._logger.Trace($"MAX SENDER QUEUES: {configuration.MaxSenderQueues}");
				this._logger.Trace($"COMPRESS WEB REQUEST: {configuration.CompressWebRequest}");

				// Clearing first means a reinitialization replaces the rows instead of appending a
				// second set.
				this.lvConfig.Items.Clear();
				this.lvConfig.Items.AddRange(new[]
				{
					new ListViewItem(new[] { "PROCESS ID", configuration.ProcessID.ToString() }),
					new ListViewItem(new[] { "ACTIVE PARSER", configuration.ParserType.ToString() }),
					new ListViewItem(new[] { "OBJECTS CONNECTION STRING", configuration.ObjectsConnectionString }),
					new ListViewItem(new[] { "OBJECTS COMMUNICATION STRING", configuration.CommunicationConnectionString }),
					new ListViewItem(new[] { "TIMER INTERVAL [ms]", $"{configuration.TimerInterval}" }),
					new ListViewItem(new[] { "DATABASE TIMEOUT [s]", $"{configuration.DatabaseTimeout}" }),
					new ListViewItem(new[] { "DATABASE TIMEOUT INTERVAL [s]", $"{configuration.DatabaseTimeoutInterval}" }),
					new ListViewItem(new[] { "DELAY AFTER DATABASE ERROR [s]", $"{configuration.DelayAfterDatabaseError}" }),
					new ListViewItem(new[] { "ROWS", configuration.Rows.ToString() }),
					new ListViewItem(new[] { "DELAY DELETE NOT SERVED TRANSACTIONS [h]", $"{configuration.DelayDeleteNotServedTransaction}" }),
					new ListViewItem(new[] { "WEBSERVICE (TRANSACTIONS)", configuration.TransactionWebservice }),
					new ListViewItem(new[] { "WEBSERVICE (ACTIONS)", configuration.ActionWebservice }),
					new ListViewItem(new[] { "WEBSERVICE (CASH OPER.)", configuration.CashOperationWebservice }),
					new ListViewItem(new[] { "WEBSERVICE (TIME CLOCKS)", configuration.TimeClockWebservice }),
					new ListViewItem(new[] { "WEBSERVICE (DATA)", configuration.DataWebservice }),
					new ListViewItem(new[] { "WEBSERVICE (REPORTS)", configuration.ReportWebservice }),
					new ListViewItem(new[] { "SENDER TIME INTERVAL [ms]", $"{configuration.SenderTimerInterval}" }),
					new ListViewItem(new[] { "MAX ROWS TO SEND", configuration.MaxRowsToSend.ToString() }),
					new ListViewItem(new[] { "MAX SENDER QUEUES", configuration.MaxSenderQueues.ToString() }),
					new ListViewItem(new[] { "COMPRESS WEB REQUEST", configuration.CompressWebRequest.ToString() })
				});
				this.lvConfig.Refresh();

				// When the tab is not in view, its caption shows the row count with the attention
				// icon at index 0 of imageList1. With the 20 rows above, the caption reads
				// "Configuration (20)". MainTabControl_SelectedIndexChanged removes the badge when
				// the tab is opened.
				if (this.mainTabControl.SelectedTab != this.configTabPage)
				{
					var tabCount = this.lvConfig.Items.Count;
					this.configTabPage.Text = $@"Configuration ({tabCount})";
					this.configTabPage.Tag = tabCount;
					if (this.configTabPage.ImageIndex != 0)
					{
						this.configTabPage.ImageIndex = 0;
					}
				}
			}));
		}

		/// <summary>
		/// Follows the same pattern as the configuration handler but shows only counts. Registers
		/// and Employees are counted with LINQ Count(), while the rest use a Count property.
		/// </summary>
		private void MainProcess_RepositoryLoaded(object sender, ParserRepositoryEventArgs args)
		{
			this.Invoke(new Action(() =>
			{
				var repo = args.Repository;

				this._logger.Trace($"BRANDS: {repo.Brands.Count}");
				this._logger.Trace($"LOCATIONS: {repo.Locations.Count}");
				this._logger.Trace($"REGISTERS: {repo.Registers.Count()}");
				this._logger.Trace($"EMPLOYEES: {repo.Employees.Count()}");
				this._logger.Trace($"PRODUCT CATEGORIES: {repo.ProductCategories.Count}");
				this._logger.Trace($"PRODUCT SUBCATEGORIES: {repo.ProductSubcategories.Count}");
				this._logger.Trace($"PRODUCTS: {repo.Products.Count}");
				this._logger.Trace($"DISCOUNT CATEGORIES: {repo.DiscountCategories.Count}");
				this._logger.Trace($"DISCOUNTS: {repo.Discounts.Count}");
				this._logger.Trace($"PAYMENT TYPES: {repo.Payments.Count}");
				this._logger.Trace($"TAX TYPES: {repo.Taxes.Count}");

				this.lvRepository.Items.Clear();
				this.lvRepository.Items.AddRange(new[]
				{
					new ListViewItem(new[] { "BRANDS", $"{repo.Brands.Count}" }),
					new ListViewItem(new[] { "LOCATIONS", $"{repo.Locations.Count}" }),
					new ListViewItem(new[] { "REGISTERS", $"{repo.Registers.Count()}" }),
					new ListViewItem(new[] { "EMPLOYEES", $"{repo.Employees.Count()}" }),
					new ListViewItem(new[] { "PRODUCT CATEGORIES", $"{repo.ProductCategories.Count}" }),
					new ListViewItem(new[] { "PRODUCT SUBCATEGORIES", $"{repo.ProductSubcategories.Count}" }),
					new ListViewItem(new[] { "PRODUCTS", $"{repo.Products.Count}" }),
					new ListViewItem(new[] { "DISCOUNT CATEGORIES", $"{repo.DiscountCategories.Count}" }),
					new ListViewItem(new[] { "DISCOUNTS", $"{repo.Discounts.Count}" }),
					new ListViewItem(new[] { "PAYMENT TYPES", $"{repo.Payments.Count}" }),
					new ListViewItem(new[] { "TAX TYPES", $"{repo.Taxes.Count}" })
				});
				this.lvRepository.Refresh();

				// With the 11 rows above, the caption becomes "Repository (11)" until the tab is
				// selected.
				if (this.mainTabControl.SelectedTab != this.repoTabPage)
				{
					var tabCount = this.lvRepository.Items.Count;
					this.repoTabPage.Text = $@"Repository ({tabCount})";
					this.repoTabPage.Tag = tabCount;
					if (this.repoTabPage.ImageIndex != 0)
					{
						this.repoTabPage.ImageIndex = 0;
					}
				}
			}));
		}
		#endregion


		#region Control Events Handlers
		/// <summary>
		/// Opening a tab clears its badge: the plain caption comes back, Tag returns to the string
		/// "0" as set in the designer, and ImageIndex -1 hides the icon.
		/// </summary>
		private void MainTabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.mainTabControl.SelectedTab == this.logTabPage)
			{
				this.logTabPage.Text = @"Logs";
				this.logTabPage.Tag = "0";
				this.logTabPage.ImageIndex = -1;
			}
			else if (this.mainTabControl.SelectedTab == this.errorTabPage)
			{
				this.errorTabPage.Text = @"Errors";
				this.errorTabPage.Tag = "0";
				this.errorTabPage.ImageIndex = -1;
			}
			else if (this.mainTabControl.SelectedTab == this.configTabPage)
			{
				this.configTabPage.Text = @"Configuration";
				this.configTabPage.Tag = "0";
				this.configTabPage.ImageIndex = -1;
			}
			else if (this.mainTabControl.SelectedTab == this.repoTabPage)
			{
				this.repoTabPage.Text = @"Repository";
				this.repoTabPage.Tag = "0";
				this.repoTabPage.ImageIndex = -1;
			}
		}

		/// <summary>
		/// Ticks every 1000 ms, but only while in the Parsing state. Elapsed time is now minus
		/// Statistics.Started; 1 day, 2 h, 3 min and 4 s shows as "Worked: 1 days 02:03:04".
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e)
		{
			var worked = DateTime.Now.Subtract(this._mainProcess.Statistics.Started);

			this.tsslWorked.Text = $@"Worked: {worked.Days:0} days {worked.Hours:00}:{worked.Minutes:00}:{worked.Seconds:00}";
			this.tsslParsed.Text = $@"Parsed: {this._mainProcess.Statistics.ParsedRawData}";
			this.tssSent.Text = $@"Sent: {this._mainProcess.Statistics.SentRequests}";
			this.tssTransactionQueueToSend.Text = $@"Queue: {this._mainProcess.Statistics.Queue}";

			// Caps the log list by clearing it entirely, not trimming it, on the first tick after
			// it passes 5000 entries.
			if (this.lvLogs.Items.Count > 5000)
			{
				this.lvLogs.Items.Clear();
			}
		}
		#endregion


		#region Private Functions
		/// <summary>
		/// Reads the last InitialReadLogsCount (1000) entries and subscribes to NewLogsSaved.
		/// Watching starts only after the subscription, so batches raised by the watcher have a
		/// handler.
		/// </summary>
		private void InitializeLogManager()
		{
			logsManager.ReadLogs(InitialReadLogsCount);

			logsManager.NewLogsSaved += OnNewLogsSaved;

			logsManager.StartWatching();
		}

		/// <summary>
		/// An async void event handler that moves AddLogs onto the thread pool and skips empty
		/// batches.
		/// </summary>
		private async void OnNewLogsSaved(object sender, NewLogsSavedEventArgs e)
		{
			if (e.NewLogs.Any())
			{
				await Task.Run(() =>
				{
					AddLogs(e.NewLogs);
				});
			}
		}

		/// <summary>
		/// Switches to Initializing on the UI thread before the task starts, so Initialize is
		/// disabled and cannot be clicked twice. On the task, a true result from Initialize or
		/// Reinitialize leads to BeforeStart and a false result leads back to Initial; both go
		/// through Invoke.
		/// </summary>
		private void InitializeParser()
		{
			this.SetControlState(ControlState.Initializing);

			Task.Factory.StartNew(() =>
			{
				if (this._mainProcess == null)
				{
					this._mainProcess = new MainProcess();
					// The handlers are attached only when the process is first created, so later
					// Reinitialize calls add no duplicate subscriptions.
					this._eventModule.ConfigurationLoaded += this.MainProcess_ConfigurationLoaded;
					this._eventModule.RepositoryLoaded += this.MainProcess_RepositoryLoaded;

					if (this._mainProcess.Initialize())
					{
						this.Invoke(new Action(() =>
						{
							this.SetControlState(ControlState.BeforeStart);
						}));
					}
					else
					{
						this.Invoke(new Action(() =>
						{
							this.SetControlState(ControlState.Initial);
						}));
					}
				}
				else
				{
					if (this._mainProcess.Reinitialize())
					{
						this.Invoke(new Action(() =>
						{
							this.SetControlState(ControlState.BeforeStart);
						}));
					}
					else
					{
						this.Invoke(new Action(() =>
						{
							this.SetControlState(ControlState.Initial);
						}));
					}
				}
			});
		}

		/// <summary>
		/// Requires IsInitialized. The UI enters Parsing at once, which resets the counters and
		/// starts the timer, and Start then runs on a task. No callback follows Start, so the state
		/// stays Parsing until StopParser.
		/// </summary>
		private void StartParser()
		{
			if ((this._mainProcess?.IsInitialized == true))
			{
				this.SetControlState(ControlState.Parsing);

				Task.Factory.StartNew(() =>
				{
					this._mainProcess.Start();
				});
			}
			else
			{
				MessageBox.Show(this, @"Parser is not initialized.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Acts only when a process exists and reports IsProcessing; otherwise it shows a matching
		/// message. Stoping disables every parser button, and BeforeStart is applied through Invoke
		/// only after Stop returns on the task.
		/// </summary>
		private void StopParser()
		{
			if (this._mainProcess != null)
			{
				if (this._mainProcess.IsProcessing)
				{
					this.SetControlState(ControlState.Stoping);

					Task.Factory.StartNew(() =>
					{
						this._mainProcess.Stop();
						this.Invoke(new Action(() =>
						{
							this.SetControlState(ControlState.BeforeStart);
						}));
					});
				}
				else
				{
					MessageBox.Show(this, @"Parser is not working.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			else
			{
				MessageBox.Show(this, @"Parser is not initialized.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Clears the list and the tab badge the same way that selecting the tab does.
		/// </summary>
		private void ClearLogs()
		{
			this.lvLogs.Items.Clear();
			this.logTabPage.Text = @"Logs";
			this.logTabPage.Tag = "0";
			this.logTabPage.ImageIndex = -1;
		}

		/// <summary>
		/// Clears the error list and its tab badge, mirroring ClearLogs.
		/// </summary>
		private void ClearErrors()
		{
			this.lvErrors.Items.Clear();
			this.errorTabPage.Text = @"Errors";
			this.errorTabPage.Tag = "0";
			this.errorTabPage.ImageIndex = -1;
		}

		/// <summary>
		/// Enabled actions by state: Initial allows only Initialize, Initializing and Stoping allow
		/// none, BeforeStart allows Initialize and Start, and Parsing allows only Stop. The timer
		/// runs only in Parsing. The statistic labels are hidden only in Initial, so after a stop
		/// they keep their last values. A marquee speed of 0 leaves the hidden bar still; 50
		/// animates it while initializing or parsing, and 20 while stopping.
		/// </summary>
		private void SetControlState(ControlState state)
		{
			switch (state)
			{
				case ControlState.Initial:
					this.miInitialize.Enabled = true;
					this.miStart.Enabled = false;
					this.miStop.Enabled = false;
					this.tsbInitialize.Enabled = true;
					this.tsbStart.Enabled = false;
					this.tsbStop.Enabled = false;
					this.tsslStatus.Text = @"Ready";
					this.tsspbProgress.Visible = false;
					this.tsspbProgress.MarqueeAnimationSpeed = 0;
					this.tsslWorked.Visible = false;
					this.tsslParsed.Visible = false;
					this.tssSent.Visible = false;
					this.tssTransactionQueueToSend.Visible = false;

					if (this.mainTimer.Enabled)
					{
						this.mainTimer.Stop();
					}
					break;

				case ControlState.Initializing:
					this.miInitialize.Enabled = false;
					this.miStart.Enabled = false;
					this.miStop.Enabled = false;
					this.tsbInitialize.Enabled = false;
					this.tsbStart.Enabled = false;
					this.tsbStop.Enabled = false;
					this.tsslStatus.Text = @"Initializing";
					this.tsspbProgress.Visible = true;
					this.tsspbProgress.MarqueeAnimationSpeed = 50;

					if (this.mainTimer.Enabled)
					{
						this.mainTimer.Stop();
					}
					break;

				case ControlState.BeforeStart:
					this.miInitialize.Enabled = true;
					this.miStart.Enabled = true;
					this.miStop.Enabled = false;
					this.tsbInitialize.Enabled = true;
					this.tsbStart.Enabled = true;
					this.tsbStop.Enabled = false;
					this.tsslStatus.Text = @"Ready";
					this.tsspbProgress.Visible = false;
					this.tsspbProgress.MarqueeAnimationSpeed = 0;

					if (this.mainTimer.Enabled)
					{
						this.mainTimer.Stop();
					}
					break;

				case ControlState.Parsing:
					this.miInitialize.Enabled = false;
					this.miStart.Enabled = false;
					this.miStop.Enabled = true;
					this.tsbInitialize.Enabled = false;
					this.tsbStart.Enabled = false;
					this.tsbStop.Enabled = true;
					this.tsslStatus.Text = @"Parsing";
					this.tsspbProgress.Visible = true;
					this.tsspbProgress.MarqueeAnimationSpeed = 50;
					this.tsslWorked.Text = @"Worked: 0 days 00:00:00";
					this.tsslParsed.Text = @"Parsed: 0";
					this.tssSent.Text = @"Sent: 0";
					this.tssTransactionQueueToSend.Text = @"Queue: 0";
					this.tsslWorked.Visible = true;
					this.tsslParsed.Visible = true;
					this.tssSent.Visible = true;
					this.tssTransactionQueueToSend.Visible = true;

					if (!this.mainTimer.Enabled)
					{
						this.mainTimer.Start();
					}
					break;

				case ControlState.Stoping:
					this.miInitialize.Enabled = false;
					this.miStart.Enabled = false;
					this.miStop.Enabled = false;
					this.tsbInitialize.Enabled = false;
					this.tsbStart.Enabled = false;
					this.tsbStop.Enabled = false;
					this.tsslStatus.Text = @"Stoping";
					this.tsspbProgress.Visible = true;
					this.tsspbProgress.MarqueeAnimationSpeed = 20;

					if (this.mainTimer.Enabled)
					{
						this.mainTimer.Stop();
					}
					break;
			}
		}

		/// <summary>
		/// Any exception from ConfigManager is shown as a message box instead of propagating out of
		/// the click handler.
		/// </summary>
		private void ShowConfigFile()
		{
			try
			{
				ConfigManager.ShowConfigFile();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.Text);
			}
		}

		/// <summary>
		/// Loads the current configuration into a modal dialog and saves the dialog's result only
		/// when it closes with OK; any other result discards the edits.
		/// </summary>
		private void EditConfigFile()
		{
			var config = ConfigManager.GetPreParserConfiguration();

			var configDialog = new ConfigDialog
			{
				Configuration = config,
				Text = this.Text
			};

			if (configDialog.ShowDialog(this) == DialogResult.OK)
			{
				ConfigManager.Save(configDialog.Configuration);
			}
		}
		#endregion
	}
}
