using System.Collections.Generic;
using System.Text;
using log4net;
using CalsaVel.RaldaVo.Dialogs;
using CalsaVel.RaldaVo.Kernel.Threading;
using CalsaVel.RaldaVo.Kernel;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.DeviceExp
{
    class ImportManager
    {
        private ILog m_log;
        private Controller m_controller;

        public ImportManager(Controller c)
        {
            m_log = LogManager.GetLogger(this.GetType());
            m_controller = c;
        }

        //-------------------------------------------------------
        //
        // DoImport
        //
        //-------------------------------------------------------
        public bool DoImport( List<DeviceClip> clipList )
        {
            ImportWorker worker = new ImportWorker(clipList, m_controller, m_log);

            // Insert a progress bar display so the user feels informed and in control of the
            // process
            ResourceFactory resources = ResourceFactory.GetInstance();

            using (GenericProgress progressForm = new GenericProgress(
                worker,
                resources.GetString("importProgressDescription"), 
                resources.GetString("transferDialogCancel")))
            {
                // Need to let the system know that we have a worker
                m_controller.AddWorkerToQueue(worker, false, string.Empty);
                
                // Show the dialog modally - this call will block you until the
                // the task is completed.  The user can optionally allow the
                // dialog to continue after the task is complete with
                // background processing.
                progressForm.ShowDialog(m_controller.AppFrameWindow);
            }
           
            // Read only after the dialog has closed.
            return worker.CompleteEventArgs.WasCanceled;
        }
    } // end of class ImportManager
}
