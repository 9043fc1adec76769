using System;
using System.Collections;

using System.Windows.Forms;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// Container for settings list. Keeps track of history of settings in order to be able to undo, 
    /// redo based on settings lists. 
    /// 
    /// </summary>
    public class XmpSettingsList : ArrayList
    {

        #region Constructors
        public XmpSettingsList()
            : base()
        {
        }

        /// <summary>
        /// Undo/redo history; curIdx points at the active entry and entries after it are redo
        /// steps.
        /// </summary>
        public XmpSettingsList(XmpSettings initialSettings)
            : this()
        {
            this.Add(initialSettings);
        }
        #endregion

        public XmpSettings CurrentSetting
        {
            get
            {
                return this[curIdx] as XmpSettings;
            }
            set
            {
                this[curIdx] = value;
            }
        }

        public XmpSettings PreviousSetting
        {
            get
            {
                if (curIdx > 0)
                    return this[curIdx - 1] as XmpSettings;
                else
                    return null;
            }
            set
            {
                this[curIdx - 1] = value;
            }
        }

        public int CurrentIndex { get { return curIdx; } }

        #region Events

        public event PhotomatixEvents.SettingsChangedHandler SettingsChanged;

        public void FireSettingsChangedEvent(bool manual)
        {
            if (this.SettingsChanged != null)
                this.SettingsChanged(manual);
        }

        protected void FireSettingsChangedEvent()
        {
            this.FireSettingsChangedEvent(true);
        }
        #endregion

        protected bool isUndoing = false;
        protected bool isRedoing = false;

        public int Add(XmpSettings setting)
        {
            // The first Add after an Undo or Redo is ignored and clears both flags. This keeps the
            // change raised by moving through history from being pushed as a new step. It also
            // swallows one real Add if no such change arrives.
            if (isUndoing || isRedoing)
            {
                isUndoing = false;
                isRedoing = false;
                return 0;
            }

            // An entry equal by parameters to the current one is not added, so repeated identical
            // changes do not grow the history.
            if (this.Count > 0 && this.CurrentSetting.Equals(setting))
                return 0;

            //if there were undos resulting in currentIdx inferior to the last shot in the
            //array, remove all items that follow it
            if (curIdx < Count - 1)
            {
                // A new change made after undoing drops the redo branch.
                RemoveRange(curIdx + 1, Count - curIdx - 1);
            }


            int ret = base.Add(setting);

            curIdx = Count - 1;


            // Only the newly added entry is subscribed; change events from it are forwarded by
            // this list.
            CurrentSetting.SettingsChanged += new PhotomatixEvents.SettingsChangedHandler(CurrentSetting_SettingsChanged);
            return ret;
        }


        public bool CanUndo { get { return curIdx > 0; } }
        public bool CanRedo { get { return curIdx < Count - 1 && Count > 0; } }


        /// <summary>
        /// Navigate back one step in the settings history
        /// </summary>
        /// <returns>current settings</returns>
        public XmpSettings Undo()
        {
            isUndoing = true;
            if (CanUndo)
                curIdx--;
            // The event is raised even when the index did not move, with manual set to false.
            FireSettingsChangedEvent(false);
            return CurrentSetting;
        }

        /// <summary>
        /// Navigate forward one step in the settings history
        /// </summary>
        /// <returns></returns>
        public XmpSettings Redo()
        {
            isRedoing = true;
            if (CanRedo)
                curIdx++;
            FireSettingsChangedEvent(false);
            return CurrentSetting;
        }

        public void RemoveRedoHistory()
        {
            // With nothing to redo the count is zero and the removal does nothing.
            this.RemoveRange(curIdx + 1, Count - curIdx - 1);
        }


        public XmpSettings LoadSettings(String xmpFileName)
        {
            XmpSettings nextSetting = XmpSettings.GetSettingsForFile(xmpFileName);

            this.Add(nextSetting);

            FireSettingsChangedEvent(false);
            return nextSetting;
        }

        public XmpSettings AddSettings(XmpSettings setting)
        {
            this.Add(setting);

            FireSettingsChangedEvent(false);
            return setting;
        }

        /// <summary>
        /// Sets the settings default
        /// </summary>
        public XmpSettings SetDefault()
        {

            // The copy keeps the current entry unchanged in the history. GetCopy throws for
            // PostProcessSettings, so this path does not work for that type.
            XmpSettings setting = CurrentSetting.GetCopy();
            setting.SetDefault();
            this.Add(setting);
            return setting;
        }

        /// <summary>
        /// Sets the (temporary) sticky settings
        /// </summary>
        public XmpSettings SetSticky()
        {
            XmpSettings setting = CurrentSetting.GetCopy();
            setting.SetSticky();

            this.Add(setting);
            return setting;
        }

        void CurrentSetting_SettingsChanged(bool manual)
        {
            this.FireSettingsChangedEvent(manual);
        }

        /// <summary>
        /// Index pointing to actual settings within settings list
        /// </summary>
        protected int curIdx;
    }
}
