using System;

namespace DorveDex
{
    /// <summary>
    /// Shown at start while the program is not registered: this is the trial version, and its
    /// results carry a watermark.
    /// </summary>
    class TrialForm : InfoForm
    {
        public TrialForm()
            : base("Trial version",
                   String.Format("This is the trial version of {0} {1}. It does everything the full version does, " +
                                 "but the images it makes carry a watermark.\n\n" +
                                 "Registering the program with a licence key removes the watermark.",
                                 Constants.ApplicationName, Constants.Version))
        {
        }
    }
}
