/*
 * Builds a window that drives the SRSyncProcess workers. Each periodic worker gets a toggle button
 * and an interval box. Further controls fetch the current race and stage, run SafetyGprsRotas
 * once, and write two filter switches straight into SRSyncProcess. Each worker's events go through
 * mostrar to the status label that novoEstado registered for that Process in estados, so that
 * label must exist before the event arrives. Closing the form stops every worker.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Process = TelbeNia.SRSyncProcess.Process;

namespace TelbeNia
{
    /// <summary>
    /// Janela principal: liga e desliga cada worker do SRSyncProcess e mostra a hora da ultima
    /// passagem ou o texto do erro.
    /// </summary>
    public class MainForm : Form
    {
        private SRSyncProcess srSyncProcess = new SRSyncProcess();
        /// <summary>
        /// Filled by novoEstado while the constructor runs, with one label per Process, since Add
        /// throws on a second label for the same key; mostrar reads it by key.
        /// </summary>
        private Dictionary<Process, Label> estados = new Dictionary<Process, Label>();

        public MainForm()
        {
            Text = "TelbeNia - SRSync";
            Width = 640;
            Height = 400;

            // Every event must have a handler before its worker starts.
            srSyncProcess.ChangeGprs += (s, ca) => mostrar(Process.GPRS, ca);
            srSyncProcess.ChangeSafetyGprs += (s, ca) => mostrar(Process.SafetyGprs, ca);
            srSyncProcess.ChangeSafetyGprsCmd += (s, ca) => mostrar(Process.SafetyGprsCmd, ca);
            srSyncProcess.ChangeP5 += (s, ca) => mostrar(Process.P5, ca);
            srSyncProcess.ChangeLive += (s, ca) => mostrar(Process.Live, ca);
            srSyncProcess.ChangeLiveConcorrente += (s, ca) => mostrar(Process.LiveConcorrentes, ca);
            // This event feeds the SafetyGprsRotas label, which is only created further down; the
            // lookup happens when the event arrives, not here.
            srSyncProcess.ReportEnd_P4 += (s, ca) => mostrar(Process.SafetyGprsRotas, ca);

            int y = 10;
            foreach (Process process in new Process[] { Process.GPRS, Process.SafetyGprs, Process.SafetyGprsCmd,
                                                        Process.P5, Process.Live, Process.LiveConcorrentes })
            {
                // Each iteration's handlers capture this Process and this iteration's controls, so
                // every button acts on its own worker.
                Process p = process;
                CheckBox ligar = new CheckBox { Text = p.ToString(), Appearance = Appearance.Button, Left = 10, Top = y, Width = 140 };
                // Allowed range is 1 to 86400, starting at 30; the value is read when the button
                // is switched on and again on every change.
                NumericUpDown intervalo = new NumericUpDown { Minimum = 1, Maximum = 86400, Value = 30, Left = 160, Top = y, Width = 70 };
                // Checking starts the worker with the box's current interval; unchecking stops it.
                ligar.CheckedChanged += (s, e) => ligarDesligar(p, ligar.Checked, (int)intervalo.Value);
                // Only sets the matching Timeout property through mudarIntervalo; the worker is
                // neither started nor restarted here.
                intervalo.ValueChanged += (s, e) => mudarIntervalo(p, (int)intervalo.Value);
                Controls.Add(ligar);
                Controls.Add(intervalo);
                Controls.Add(novoEstado(p, y));
                y += 35;
            }

            Button refresh = new Button { Text = "Refresh prova", Left = 10, Top = y, Width = 140 };
            Label provaEtapa = new Label { Left = 240, Top = y + 4, Width = 380 };
            refresh.Click += (s, e) =>
            {
                string prova;
                string etapa;
                // Results come back through the out parameters and are shown as "prova / etapa",
                // for example "Rally / Etapa".
                srSyncProcess.refreshProva(out prova, out etapa);
                provaEtapa.Text = prova + " / " + etapa;
            };
            Controls.Add(refresh);
            Controls.Add(provaEtapa);
            y += 35;

            Button rotas = new Button { Text = "SafetyGprsRotas", Left = 10, Top = y, Width = 140 };
            // SafetyGprsRotas has no toggle or interval: each click asks for one immediate run,
            // and its result reaches the label below through ReportEnd_P4.
            rotas.Click += (s, e) => srSyncProcess.runImmediate(Process.SafetyGprsRotas);
            Controls.Add(rotas);
            Controls.Add(novoEstado(Process.SafetyGprsRotas, y));
            y += 35;

            CheckBox semGPS = new CheckBox { Text = "IncluirPosicoesSemGPS", Left = 10, Top = y, Width = 220 };
            semGPS.CheckedChanged += (s, e) => srSyncProcess.IncluirPosicoesSemGPS = semGPS.Checked;
            CheckBox emProva = new CheckBox { Text = "ApenasEmProva", Left = 240, Top = y, Width = 220 };
            emProva.CheckedChanged += (s, e) => srSyncProcess.ApenasEmProva = emProva.Checked;
            Controls.Add(semGPS);
            Controls.Add(emProva);

            // Stops every worker when the window closes, whatever its toggle shows.
            FormClosing += (s, e) => srSyncProcess.stopAll();
        }

        private Label novoEstado(Process process, int y)
        {
            Label estado = new Label { Left = 240, Top = y + 4, Width = 380 };
            estados.Add(process, estado);
            return estado;
        }

        private void ligarDesligar(Process process, bool ligar, int intervalo)
        {
            // Live and LiveConcorrentes also take two names from the settings, UniqueNameProva and
            // UniqueConcorrentesProva; the tests pass KML file names such as data.kml in these
            // positions.
            if (!ligar)
                srSyncProcess.stop(process);
            else if (process == Process.Live || process == Process.LiveConcorrentes)
                srSyncProcess.start(process, intervalo, Properties.Settings.Default.UniqueNameProva,
                                    Properties.Settings.Default.UniqueConcorrentesProva);
            else
                srSyncProcess.start(process, intervalo);
        }

        private void mudarIntervalo(Process process, int intervalo)
        {
            // SafetyGprsRotas has no case, so it matches nothing and no property changes; it has
            // no interval box anyway.
            switch (process)
            {
                case Process.GPRS: srSyncProcess.TimeoutGprs = intervalo; break;
                case Process.SafetyGprs: srSyncProcess.TimeoutSafetyGprs = intervalo; break;
                case Process.SafetyGprsCmd: srSyncProcess.TimeoutSafetyGprsCmd = intervalo; break;
                case Process.P5: srSyncProcess.TimeoutP5 = intervalo; break;
                case Process.Live: srSyncProcess.TimeoutLive = intervalo; break;
                case Process.LiveConcorrentes: srSyncProcess.TimeoutLiveConcorrente = intervalo; break;
            }
        }

        // The workers raise their events on their own threads.
        private void mostrar(Process process, CustomEventArgs ca)
        {
            // Before the window handle exists, or after it is gone, BeginInvoke would throw, so
            // the message is dropped. BeginInvoke queues the label update on the UI thread and
            // returns without waiting.
            if (IsHandleCreated)
                BeginInvoke((Action)(() => estados[process].Text = ca.Message()));
        }
    }
}
