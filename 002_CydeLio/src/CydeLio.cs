/*
 * Windows service shell that hands all work to RunPrinting: starting the service builds a
 * RunPrinting, whose constructor starts the polling timer, and stopping it calls StopPrinting.
 */
using System;
using System.IO;
using System.ServiceProcess;
using CydeLio;

namespace CydeLio
{
    public partial class CydeLio : ServiceBase
    {
        /// <summary>
        /// Stays null if the constructor in OnStart threw, which OnStop checks before stopping.
        /// </summary>
        private RunPrinting runPrinting;
        public CydeLio()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                  runPrinting = new RunPrinting();
            }
            catch (Exception ex)
            {
                // The crash goes to service11.log beside the executable, the same file
                // RunPrinting.AppendLog writes to.
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service11.log"), $"[{DateTime.Now}] CRASH: {ex.Message}\n{ex.StackTrace}\n\n");
                throw; // let the service fail properly
            }
        }


        protected override void OnStop()
        { 
            try
            {

                // Clean up any resources being used.
                if (runPrinting != null)
                {
                    runPrinting.StopPrinting();
                }
            }
            catch (Exception ex)
            {
                // Stop failures go to a separate file, service22.log, before being rethrown.
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service22.log"), $"[{DateTime.Now}] CRASH: {ex.Message}\n{ex.StackTrace}\n\n");
                throw; // let the service fail properly
            }
        }
    }
}
