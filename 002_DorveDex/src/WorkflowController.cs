using System;

namespace DorveDex
{
    /// <summary>
    /// Joins the program's steps. So far it only follows the input window's Next button; the
    /// steps after the input window join here.
    /// </summary>
    class WorkflowController
    {
        private readonly ImageInputForm inputForm;
        private readonly AutomationClientHandler handler;

        /// <param name="inputForm">The input window (step 1) that creates this controller.</param>
        /// <param name="handler">The link to the image editor's plug-in; null when the program was
        /// not started by the plug-in.</param>
        public WorkflowController(ImageInputForm inputForm, AutomationClientHandler handler)
        {
            this.inputForm = inputForm;
            this.handler = handler;
        }

        /// <summary>
        /// Subscribes to the input window's events. It is called from the window's constructor,
        /// before its controls exist, so it touches none of them.
        /// </summary>
        public void RunController()
        {
            inputForm.ButtonNextClicked += InputFormButtonNextClicked;
        }

        private void InputFormButtonNextClicked(object sender, EventArgs e)
        {
        }
    }
}
