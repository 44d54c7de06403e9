/*
 * Runs background loops on their own threads. Each loop calls one processing step, raises an event
 * and then sleeps for its configured period. start creates the thread for a Process value and
 * records it in runningProcesses, so at most one thread per value is recorded. stop clears that
 * loop's flag, waits for the thread and removes its entry. The race and stage IDs are stored as
 * text by refreshProva and parsed again on every pass, falling back to 0, so refreshProva should
 * run before those loops can use real IDs. Every event is raised on the worker thread that
 * finished the pass, not on the caller's thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using TelbeNia.Processes;

namespace TelbeNia
{
    public class SRSyncProcess
    {
        /// <summary>
        /// These are the keys for start, stop and runImmediate. Refresh has no case in any of them,
        /// and SafetyGprsRotas is handled only by runImmediate.
        /// </summary>
        public enum Process
        {
            GPRS,
            SafetyGprs,
            SafetyGprsCmd,
            SafetyGprsRotas,
            Refresh,
            P5,
            Live,
            LiveConcorrentes
        }
        /// <summary>
        /// Each Change event is raised after one pass of its loop. Its argument carries the current
        /// time as text, except for Live and LiveConcorrente, which pass the returned error text
        /// instead when there is one.
        /// </summary>
        public delegate void ChangingGPRSHandler(object sender, CustomEventArgs ca);
        public event ChangingGPRSHandler ChangeGprs;
        public delegate void ChangingSafetyGPRSHandler(object sender, CustomEventArgs ca);
        public event ChangingSafetyGPRSHandler ChangeSafetyGprs;
        public delegate void ChangingSafetyGPRSCmdHandler(object sender, CustomEventArgs ca);
        public event ChangingSafetyGPRSCmdHandler ChangeSafetyGprsCmd;
        public delegate void ChangingP5Handler(object sender, CustomEventArgs ca);
        public event ChangingP5Handler ChangeP5;
        public delegate void ChangingLiveHandler(object sender, CustomEventArgs ca);
        public event ChangingLiveHandler ChangeLive;
        public delegate void ChangingLiveConcorrenteHandler(object sender, CustomEventArgs ca);
        public event ChangingLiveConcorrenteHandler ChangeLiveConcorrente;
        public delegate void ProcessEndHandler(object sender, CustomEventArgs ca);
        /// <summary>
        /// Raised by runImmediate once the synchronous P4 run has returned.
        /// </summary>
        public event ProcessEndHandler ReportEnd_P4;

        /// <summary>
        /// Maps each started Process to its thread. Whether a key is present is the only test start
        /// and stop use to decide whether a loop is running.
        /// </summary>
        private Dictionary<Process, Thread> runningProcesses = null;

        /// <summary>
        /// Each keep flag is read by its loop at the top of every pass and cleared by stop. Each
        /// timeout is the sleep between passes in milliseconds, and it stays 1000 until start or a
        /// setter changes it.
        /// </summary>
        private bool keepProcessGprs = false;
        private int timeoutGprs = 1000;
        /// <summary>
        /// Race and stage IDs kept as text. They stay null until refreshProva first runs, and are
        /// then parsed on every pass by the SafetyGprs, SafetyGprsCmd and P5 loops and by
        /// runImmediate.
        /// </summary>
        private string provaID = null;
        private string etapaID = null;
        private bool keepProcessSafetyGprs = false;
        private int timeoutSafetyGprs = 1000;
        private bool keepProcessSafetyGprsCmd = false;
        private int timeoutSafetyGprsCmd = 1000;
        private bool keepProcessP5 = false;
        private int timeoutP5 = 1000;
        private bool keepProcessLive = false;
        private int timeoutLive = 1000;
        /// <summary>
        /// Appended to the FTP and temporary address settings by both live loops. They are set only
        /// through the four-argument start.
        /// </summary>
        private string liveUniqueName;
        private string liveConcorrentesUniqueName;
        private bool keepProcessLiveConcorrente = false;
        private int timeoutLiveConcorrente = 1000;
        /// <summary>
        /// Passed only to the LiveConcorrente pass, after the error output.
        /// </summary>
        private bool incluirPosicoesSemGPS;
        private bool apenasEmProva;

        #region  Properties

        public bool IncluirPosicoesSemGPS
        {
            get { return incluirPosicoesSemGPS; }
            set { incluirPosicoesSemGPS = value; }
        }

        public bool ApenasEmProva
        {
            get { return apenasEmProva; }
            set { apenasEmProva = value; }
        }

        /// <summary>
        /// The timeout setters take seconds and store milliseconds, so 5 becomes 5000. A loop that
        /// is already running picks up the new value at its next sleep, because the field is read
        /// on each pass.
        /// </summary>
        public int TimeoutGprs
        {
            set { timeoutGprs = value * 1000; }
        }

        public int TimeoutSafetyGprs
        {
            set { timeoutSafetyGprs = value * 1000; }
        }

        public int TimeoutSafetyGprsCmd
        {
            set { timeoutSafetyGprsCmd = value * 1000; }
        }

        public int TimeoutP5
        {
            set { timeoutP5 = value * 1000; }
        }

        public int TimeoutLive
        {
            set { timeoutLive = value * 1000; }
        }

        public int TimeoutLiveConcorrente
        {
            set { timeoutLiveConcorrente = value * 1000; }
        }
        #endregion

        public SRSyncProcess()
        {
            runningProcesses = new Dictionary<Process, Thread>();
        }

        /// <summary>
        /// The names are stored before delegating, so they change even when the process is already
        /// running and start returns false. A running live loop uses the new names on its next
        /// pass.
        /// </summary>
        public bool start(Process process, int timeout, string liveUniqueName, string liveUniqueConcorrenteName)
        {
            this.liveUniqueName = liveUniqueName;
            this.liveConcorrentesUniqueName = liveUniqueConcorrenteName;
            return start(process, timeout);

        }

        /// <summary>
        /// Returns true only when a new thread was started. It returns false when that process
        /// already has an entry, or when the value has no case here (Refresh, SafetyGprsRotas).
        /// timeout is in seconds, so 2 gives a 2000 ms sleep and overrides any value set through
        /// the properties.
        /// </summary>
        public bool start(Process process, int timeout)
        {
            bool ret = false;
            if (!runningProcesses.ContainsKey(process))
            {
                switch(process)
                {
                    case Process.GPRS:
                        // The flag is set before Start, so the new thread's first loop check sees
                        // true and runs at least one pass.
                        keepProcessGprs = true;
                        timeoutGprs = timeout*1000;
                        Thread processGprs = new Thread(new ThreadStart(ProcessGprs));
                        processGprs.Start();
                        runningProcesses.Add(Process.GPRS, processGprs);
                        ret = true;
                        break;

                    case Process.SafetyGprs:
                        keepProcessSafetyGprs = true;
                        timeoutSafetyGprs = timeout*1000;
                        Thread processSafetyGprs = new Thread(new ThreadStart(ProcessSafetyGprs));
                        processSafetyGprs.Start();
                        runningProcesses.Add(Process.SafetyGprs, processSafetyGprs);
                        ret = true;
                        break;

                    case Process.SafetyGprsCmd:
                        keepProcessSafetyGprsCmd = true;
                        timeoutSafetyGprsCmd = timeout * 1000;
                        Thread processSafetyGprsCmd = new Thread(new ThreadStart(ProcessSafetyGprsCmd));
                        processSafetyGprsCmd.Start();
                        runningProcesses.Add(Process.SafetyGprsCmd, processSafetyGprsCmd);
                        ret = true;
                        break;

                    case Process.P5:
                        keepProcessP5 = true;
                        timeoutP5 = timeout * 1000;
                        Thread processP5 = new Thread(new ThreadStart(P5));
                        processP5.Start();
                        runningProcesses.Add(Process.P5, processP5);
                        ret = true;
                        break;

                    case Process.Live:
                        keepProcessLive = true;
                        timeoutLive = timeout * 1000;
                        Thread processLive = new Thread(new ThreadStart(Live));
                        processLive.Start();
                        runningProcesses.Add(Process.Live, processLive);
                        ret = true;
                        break;

                    case Process.LiveConcorrentes:
                        keepProcessLiveConcorrente = true;
                        timeoutLiveConcorrente = timeout * 1000;
                        Thread processLiveConcorrente = new Thread(new ThreadStart(LiveConcorrente));
                        processLiveConcorrente.Start();
                        runningProcesses.Add(Process.LiveConcorrentes, processLiveConcorrente);
                        ret = true;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Clears the loop flag and waits up to 5 seconds for the current pass to finish. A thread
        /// still running after that wait, most often in its sleep, is aborted and waited for, so the
        /// entry is removed only with its thread and a later start cannot run a second one.
        /// </summary>
        public bool stop(Process process)
        {
            // Returns false, and touches nothing, when no thread is recorded for process.
            bool ret = false;
            if (runningProcesses.ContainsKey(process))
            {
                switch (process)
                {
                    case Process.GPRS:
                        keepProcessGprs = false;
                        if (!runningProcesses[Process.GPRS].Join(5000))
                            runningProcesses[Process.GPRS].Abort();
                        runningProcesses[Process.GPRS].Join();
                        ret = true;
                        runningProcesses.Remove(Process.GPRS);
                        break;

                    case Process.SafetyGprs:
                        keepProcessSafetyGprs = false;
                        if (!runningProcesses[Process.SafetyGprs].Join(5000))
                            runningProcesses[Process.SafetyGprs].Abort();
                        runningProcesses[Process.SafetyGprs].Join();
                        runningProcesses.Remove(Process.SafetyGprs);
                        ret = true;
                        break;

                    case Process.SafetyGprsCmd:
                        keepProcessSafetyGprsCmd = false;
                        if (!runningProcesses[Process.SafetyGprsCmd].Join(5000))
                            runningProcesses[Process.SafetyGprsCmd].Abort();
                        runningProcesses[Process.SafetyGprsCmd].Join();
                        runningProcesses.Remove(Process.SafetyGprsCmd);
                        ret = true;
                        break;

                    case Process.P5:
                        keepProcessP5 = false;
                        if (!runningProcesses[Process.P5].Join(5000))
                            runningProcesses[Process.P5].Abort();
                        runningProcesses[Process.P5].Join();
                        runningProcesses.Remove(Process.P5);
                        ret = true;
                        break;

                    case Process.Live:
                        keepProcessLive = false;
                        if (!runningProcesses[Process.Live].Join(5000))
                            runningProcesses[Process.Live].Abort();
                        runningProcesses[Process.Live].Join();
                        runningProcesses.Remove(Process.Live);
                        ret = true;
                        break;

                    case Process.LiveConcorrentes:
                        keepProcessLiveConcorrente = false;
                        if (!runningProcesses[Process.LiveConcorrentes].Join(5000))
                            runningProcesses[Process.LiveConcorrentes].Abort();
                        runningProcesses[Process.LiveConcorrentes].Join();
                        runningProcesses.Remove(Process.LiveConcorrentes);
                        ret = true;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs on the caller's thread and blocks until ProcessP4 finishes. Only SafetyGprsRotas
        /// does anything; any other value returns with no effect and no event.
        /// </summary>
        public void runImmediate(Process process)
        {
            switch(process)
            {
                case Process.SafetyGprsRotas:
                    ProcessP4 processP4 = new ProcessP4();
                    int provaID = 0;
                    int etapaID = 0;

                    try
                    {
                        // If refreshProva has not run yet, or the stored text is not a number, the
                        // parse throws and the exception is ignored, leaving 0. If provaID parses
                        // but etapaID does not, provaID keeps its parsed value and etapaID stays
                        // 0.
                        provaID = int.Parse(this.provaID);
                        etapaID = int.Parse(this.etapaID);
                    }
                    catch (Exception)
                    {
                    }

                    processP4.run(provaID, etapaID);
                    this.ReportEnd_P4(this, new CustomEventArgs(DateTime.Now.ToString()));

                    break;
            }
        }

        /// <summary>
        /// Loads the current race and stage through ProcessRefreshProva, stores their IDs for the
        /// loops to parse, and returns the refresh result unchanged.
        /// </summary>
        public bool refreshProva(out string prova, out string etapa)
        {
            ProcessRefreshProva process = new ProcessRefreshProva();
            int provaID = 0;
            int etapaID = 0;
            bool ret = process.refresh(out prova, out etapa, out provaID, out etapaID);
            // The IDs are stored even when refresh returns false or gives 0, so later passes parse
            // "0".
            this.provaID = provaID.ToString();
            this.etapaID = etapaID.ToString();
            // Example: prova "A" with provaID 7 and etapaID 3 becomes "A - [7]", and etapa gets "
            // - [3]". If either ID is 0 or less, both names are left exactly as returned.
            if (provaID > 0 && etapaID > 0)
            {
                prova = prova + " - [" + provaID.ToString() + "]";
                etapa = etapa + " - [" + etapaID.ToString() + "]";
            }
            return ret;
        }

        /// <summary>
        /// One ProcessP1 instance is reused across passes. The flag is checked only between passes,
        /// after a full run and sleep, which is why stop waits and may abort.
        /// </summary>
        private void ProcessGprs()
        {
            ProcessP1 processP1 = new ProcessP1();
            while(keepProcessGprs)
            {
                processP1.run();
                this.ChangeGprs(this, new CustomEventArgs(DateTime.Now.ToString()));
                Thread.Sleep(timeoutGprs);
            }
        }

        private void ProcessSafetyGprs()
        {
            ProcessP2 processP2 = new ProcessP2();
            // This loop is like ProcessGprs, but it reads the stored race and stage on each pass.
            while (keepProcessSafetyGprs)
            {
                // The IDs are parsed again on every pass, so a refreshProva called while the loop
                // runs takes effect on the next pass.
                int provaID = 0;
                int etapaID = 0;
                try
                {
                    provaID = int.Parse(this.provaID);
                    etapaID = int.Parse(this.etapaID);
                }
                catch (Exception)
                {
                }
                processP2.run(provaID, etapaID);
                this.ChangeSafetyGprs(this, new CustomEventArgs(DateTime.Now.ToString()));
                Thread.Sleep(timeoutSafetyGprs);
            }
        }

        private void ProcessSafetyGprsCmd()
        {
            ProcessP3 processP3 = new ProcessP3();
            while (keepProcessSafetyGprsCmd)
            {
                // Only the race ID is used by this step; etapaID is never read here.
                int provaID = 0;
                try
                {
                    provaID = int.Parse(this.provaID);
                }
                catch (Exception)
                {
                }
                processP3.run(provaID);
                this.ChangeSafetyGprsCmd(this, new CustomEventArgs(DateTime.Now.ToString()));
                Thread.Sleep(timeoutSafetyGprsCmd);
            }
        }

        private void P5()
        {
            // This loop is the same as ProcessSafetyGprs, but uses ProcessP5 and raises ChangeP5.
            ProcessP5 processP5 = new ProcessP5();
            while (keepProcessP5)
            {
                int provaID = 0;
                int etapaID = 0;
                try
                {
                    provaID = int.Parse(this.provaID);
                    etapaID = int.Parse(this.etapaID);
                }
                catch (Exception)
                {
                }
                processP5.run(provaID, etapaID);
                this.ChangeP5(this, new CustomEventArgs(DateTime.Now.ToString()));
                Thread.Sleep(timeoutP5);
            }
        }

        private void LiveConcorrente()
        {
            // One ProcessLive is kept for the whole loop, while the race and stage are fetched
            // fresh on each pass.
            ProcessLive processLive = new ProcessLive();
            while (keepProcessLiveConcorrente)
            {
                // Unlike the ID-based loops, this one reloads race and stage itself on each pass
                // and does not use the fields set by refreshProva. The refresh result is ignored,
                // and whatever prova, etapa and IDs it returns are passed on.
                ProcessRefreshProva procRefresh = new ProcessRefreshProva();
                string prova;
                string etapa;
                int provaID = 0;
                int etapaID = 0;
                procRefresh.refresh(out prova, out etapa, out provaID, out etapaID);
                
                string erro;
                // The first two address pairs join the FTP and temporary settings with
                // liveUniqueName and liveConcorrentesUniqueName. If the three-argument start was
                // used, those names are still null.
                processLive.runConcorrente(prova, etapa, provaID, etapaID,
                                    Properties.Settings.Default.Username_ftp,
                                    Properties.Settings.Default.Password_ftp,
                                    Properties.Settings.Default.Endereco_FTP + liveUniqueName,
                                    Properties.Settings.Default.Endereco_TMP + liveUniqueName,
                                    Properties.Settings.Default.Endereco_FTP + liveConcorrentesUniqueName,
                                    Properties.Settings.Default.Endereco_TMP + liveConcorrentesUniqueName,
                                    liveConcorrentesUniqueName,
                                    out erro, incluirPosicoesSemGPS, apenasEmProva);
                // Non-empty error text replaces the timestamp in the event argument. Either way
                // the event is raised and the loop carries on to its sleep.
                if (erro != null && erro.Length > 0)
                    ChangeLiveConcorrente(this, new CustomEventArgs(erro));
                else
                    ChangeLiveConcorrente(this, new CustomEventArgs(DateTime.Now.ToString()));
                Thread.Sleep(timeoutLiveConcorrente);
            }
        }

        /// <summary>
        /// Reloads race and stage on every pass, like LiveConcorrente, until stop clears
        /// keepProcessLive.
        /// </summary>
        private void Live()
        {
            ProcessLive processLive = new ProcessLive();
            while (keepProcessLive)
            {
                ProcessRefreshProva procRefresh = new ProcessRefreshProva();
                string prova;
                string etapa;
                int provaID = 0;
                int etapaID = 0;
                procRefresh.refresh(out prova, out etapa, out provaID, out etapaID);
                string erro;
                // This uses the same settings and address pairs as LiveConcorrente, but calls run
                // without the GPS and in-race options.
                processLive.run(prova, etapa, provaID, etapaID,
                                    Properties.Settings.Default.Username_ftp, 
                                    Properties.Settings.Default.Password_ftp,
                                    Properties.Settings.Default.Endereco_FTP + liveUniqueName,
                                    Properties.Settings.Default.Endereco_TMP + liveUniqueName,
                                    Properties.Settings.Default.Endereco_FTP + liveConcorrentesUniqueName,
                                    Properties.Settings.Default.Endereco_TMP + liveConcorrentesUniqueName,
                                    liveConcorrentesUniqueName,
                                    out erro);
                // An error is reported through ChangeLive and does not end the loop.
                if (erro != null && erro.Length > 0)
                    ChangeLive(this, new CustomEventArgs(erro));
                else
                    ChangeLive(this, new CustomEventArgs(DateTime.Now.ToString()));
                Thread.Sleep(timeoutLive);                
            }
        }

        /// <summary>
        /// Aborts and joins every recorded thread without clearing the keep flags. Exceptions are
        /// swallowed so that a failure on one thread does not stop the others from being aborted.
        /// The entries remain in runningProcesses, so start for those values keeps returning false
        /// until stop removes them.
        /// </summary>
        public void stopAll()
        {
            foreach (KeyValuePair<Process, Thread> currProcess in runningProcesses)
            {
                try
                {
                    currProcess.Value.Abort();
                    currProcess.Value.Join();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
