using System;

namespace DorveDex
{
    /// <summary>
    /// The upgrade offer that the input window's link opens in the editions that show it.
    /// </summary>
    class UpgradeOfferForm : InfoForm
    {
        public UpgradeOfferForm()
            : base("Upgrade offer",
                   String.Format("Users of this edition can upgrade to the standard edition of {0} {1} at a reduced price.",
                                 Constants.ApplicationName, Constants.Version))
        {
        }
    }
}
