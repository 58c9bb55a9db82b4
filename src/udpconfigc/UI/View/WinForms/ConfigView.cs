/*
 * Gives configuration views a lock: while the view is locked, invalid or processing, its controls
 * are disabled and their earlier Enabled values saved, to be restored when all three states end.
 * Controls in NonLockableControls, which include the lock and unlock buttons, stay usable together
 * with their ancestors. Changes to that collection while locked unlock or lock the affected
 * subtree at once. While processing, a progress control is placed centered over the parent, and
 * Activate and Remove show this view alone in its parent or take it out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using com.priroza.udpconfigc.UI.Presenter;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
    public class ConfigView<T> : View<T>, IConfigView where T : IPresenter
    {
        protected ConfigView()
        {
            progressControl = new ProgressControl();

            this.VisibleChanged += new EventHandler(ConfigView_VisibleChanged);
            this.Disposed += new EventHandler(ConfigView_Disposed);
            // The base constructor runs before a derived InitializeComponent, so Name is still
            // empty and SetControlsLockedState changes nothing. Only the flag is set, and the
            // controls are disabled at the next state change once Name is set.
            Locked = true;
            nonLockableControls.CollectionChanged += new NotifyCollectionChangedEventHandler(NonLockableControls_CollectionChanged);
        }

        private void ConfigView_Disposed(object sender, EventArgs e)
        {
            // Assumes a presenter is set by the time the view is disposed.
            Presenter.ViewDisposed();
        }

        private bool processing = false;
        private bool locked = false;
        private bool invalid = false;
        /// <summary>
        /// True when the last SetControlsLockedState call locked the controls; it gates
        /// NonLockableControls_CollectionChanged.
        /// </summary>
        private bool controlsLocked = false;

        private Control lockButton = null;
        private Control unlockButton = null;

        private ProgressControl progressControl;

        /// <summary>
        /// Maps each control this class disabled to its Enabled value before that; a control is
        /// saved only once, so locking again keeps the first value.
        /// </summary>
        Dictionary<Control, bool> disabledControls = new Dictionary<Control, bool>();

        private ObservableCollection<Control> nonLockableControls = new ObservableCollection<Control>();

        /// <summary>
        /// Stays above zero while this class sets Enabled itself, so Control_EnabledChanged does
        /// not take those changes as the wanted values.
        /// </summary>
        private int changingEnabledState = 0;

        protected Control LockButton
        {
            get
            {
                return lockButton;
            }
            set
            {
                // A non-null button joins the non-lockable controls, and null removes the current
                // one.
                if (value != null)
                {
                    if (!nonLockableControls.Contains(value))
                        nonLockableControls.Add(value);
                }
                else
                {
                    if (lockButton != null)
                        nonLockableControls.Remove(lockButton);
                }
                lockButton = value;
            }
        }

        protected Control UnlockButton
        {
            get
            {
                return unlockButton;
            }
            set
            {
                if (value != null)
                {
                    if (!nonLockableControls.Contains(value))
                        nonLockableControls.Add(value);
                }
                else
                {
                    if (unlockButton != null)
                        nonLockableControls.Remove(unlockButton);
                }
                unlockButton = value;
            }
        }

        /// <summary>
        /// Changes made while the controls are locked take effect at once through
        /// NonLockableControls_CollectionChanged.
        /// </summary>
        protected ICollection<Control> NonLockableControls
        {
            get
            {
                return nonLockableControls;
            }
        }

        #region IConfigView Members

        public void Activate()
        {
            // Hides every control in the parent, this one included, then shows this one, all
            // inside one suspended layout pass.
            if (Parent != null)
            {
                Parent.SuspendLayout();
                foreach (Control control in Parent.Controls)
                {
                    control.Visible = false;
                }
            }
            this.Visible = true;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            if (Parent != null)
            {
                Parent.ResumeLayout();
                Parent.PerformLayout();
            }
        }

        public void Remove()
        {
            if (Parent != null)
            {
                Control parent = Parent;

                parent.SuspendLayout();

                Control.ControlCollection parentControls = parent.Controls;

                // A copy is enumerated, since removing from the collection while enumerating it
                // could skip the item that follows a removed one.
                foreach (Control control in parentControls.Cast<Control>().ToArray())
                {
                    if (control == this || control == progressControl)
                    {
                        parentControls.Remove(control);
                    }
                }

                parent.ResumeLayout();
                parent.PerformLayout();
            }
        }

        public virtual bool Invalid
		{
            get
            {
                return invalid;
            }
            set
            {
                if (invalid != value)
                {
                    invalid = value;
                    // Locking respects the non-lockable controls here, but the Processing setter
                    // does not while processing, so the lock buttons are disabled then as well.
                    SetControlsLockedState(true);
                }
            }
        }

        private void ConfigView_VisibleChanged(object sender, EventArgs e)
        {
            // Showing the view again brings back the progress control if it is still processing;
            // the progress control leaves the parent whenever the view is hidden.
            if (Visible)
            {
                if (Processing)
                {
                    ShowProgressDialog();
                }
                else
                {
                    HideProgressDialog();
                }
            }
            else
            {
                HideProgressDialog();
            }
	    }

        public virtual bool Processing
        {
            get
            {
                return processing;
            }
            set
            {
                if (processing != value)
                {
                    processing = value;
                    // While processing even the lock buttons are locked; once it ends they are
                    // usable again, however the view stays locked.
                    SetControlsLockedState(!value);
                    if (value)
                    {
                        ShowProgressDialog();
                    }
                    else
                    {
                        HideProgressDialog();
                    }
                }
            }
        }

        void HideProgressDialog()
        {
            if (Parent != null)
            {
                Parent.Controls.Remove(progressControl);
            }
        }

        void ShowProgressDialog()
        {
            // Does nothing without a parent or while hidden; the VisibleChanged handler shows it
            // later. Centering example: a 400 by 300 parent and a 200 by 100 control give location
            // (100, 100).
            if (Parent != null && Visible)
            {
                this.SuspendLayout();

                // add with invisible trick (to disable the resizing behavior)
                progressControl.Visible = false;
                Parent.Controls.Add(progressControl);

                // center the progress view in the parent
                progressControl.Anchor = AnchorStyles.None;
                progressControl.Location = new Point(Parent.Width / 2 - progressControl.Width / 2,
                    Parent.Height / 2 - progressControl.Height / 2);

                progressControl.BringToFront();

                // disable the invisible trick
                progressControl.Visible = true;

                this.ResumeLayout();

            }
        }
        
        public string ProgressMessage
        {
	        get 
	        { 
		        return progressControl.Message;
	        }
	        set 
	        { 
		        progressControl.Message = value;
	        }
        }

        public virtual bool Locked
		{
            get
            {
                return locked;
            }
            set
            {
                // The lock state is recomputed only on a change, but the buttons are set on every
                // assignment. With both buttons, only the lock button shows while unlocked and
                // only the unlock button while locked. With just one, it is enabled instead: the
                // unlock button only while locked, the lock button only while unlocked.
                if (locked != value)
                {
                    locked = value;
                    SetControlsLockedState(true);
                }

                if (LockButton != null && UnlockButton != null)
                {
                    LockButton.Visible = !value;
                }
                else if (UnlockButton != null)
                {
                    UnlockButton.Enabled = value;
                }

                if (UnlockButton != null && LockButton != null)
                {
                    UnlockButton.Visible = value;
                }
                else if (LockButton != null)
                {
                    LockButton.Enabled = !value;
                }
            }
        }

        #endregion

        void SetControlsLockedState(bool respectUnlockableControls)
        {
            // Does nothing while Name is empty. Any of invalid, locked or processing disables the
            // tree below this view, and only when all three are false are the saved values
            // restored.
            if (!string.IsNullOrEmpty(Name))
            {
                if (invalid || locked || processing)
                {
                    RecursiveSetLockedState(this, respectUnlockableControls);
                    controlsLocked = true;
                }
                else
                {
                    RestoreUnlockedState();
                    controlsLocked = false;
                }
            }
        }

        void RestoreUnlockedState()
        {
            // Setting Enabled on a container also raises EnabledChanged on its children, whose
            // Enabled reads false under a disabled parent; the counter keeps those events from
            // overwriting saved values during the restore.
            changingEnabledState++;
            foreach (KeyValuePair<Control, bool> keyValuePair in disabledControls)
            {
                keyValuePair.Key.Enabled = keyValuePair.Value;
            }
            disabledControls.Clear();
            if (changingEnabledState > 0)
                changingEnabledState--;
        }

        /// <summary>
        /// Returns true when the control or a descendant is non-lockable, which only happens when
        /// respectUnlockableControls is set; such a control stays enabled or becomes enabled again,
        /// while every other control is disabled. Children are handled before their parent, so
        /// their Enabled values are read before an ancestor is disabled. Example: a panel holding
        /// the lock button and a text box keeps the button and itself enabled, and only the text
        /// box is disabled.
        /// </summary>
        bool RecursiveSetLockedState(Control control, bool respectUnlockableControls)
        {
            int countUnlockableControlDescendants = 0;

            changingEnabledState++;
            if (respectUnlockableControls && nonLockableControls.Contains(control))
            {
                if (disabledControls.Keys.Contains(control))
                {
                    control.Enabled = disabledControls[control];
                }
                countUnlockableControlDescendants++;
            }
            else
            {
                foreach (Control childControl in control.Controls)
                {
                    if (RecursiveSetLockedState(childControl, respectUnlockableControls))
                    {
                        if (respectUnlockableControls)
                        {
                            if (disabledControls.Keys.Contains(control))
                            {
                                control.Enabled = disabledControls[control];
                            }
                            countUnlockableControlDescendants++;
                        }
                    }
                }
                if (countUnlockableControlDescendants == 0)
                {
                    if (!disabledControls.Keys.Contains(control))
                    {
                        // A control is saved again after each unlock; the handler is taken off
                        // first, so it keeps a single subscription.
                        control.EnabledChanged -= Control_EnabledChanged;
                        control.EnabledChanged += Control_EnabledChanged;
                        disabledControls[control] = control.Enabled;
                        control.Enabled = false;
                    }
                }
            }

            if (changingEnabledState > 0)
                changingEnabledState--;

            return countUnlockableControlDescendants > 0;
        }

		void Control_EnabledChanged(object sender, EventArgs e)
		{
			// Records changes made by other code while a control is locked, so unlocking restores
			// the newest wanted value rather than the one saved at lock time.
			if (changingEnabledState == 0)
			{
			    Control control = sender as Control;
			    if (control != null && disabledControls.Keys.Contains(control))
			    {
				    disabledControls[control] = control.Enabled;
			    }
			}
		}

        /// <summary>
        /// Enables the control from its saved value and drops it from disabledControls, then walks
        /// up through ancestors only and down through all descendants. This makes a newly
        /// non-lockable control and the path to it usable.
        /// </summary>
        void RecursiveRestoreUnlockedState(Control control, bool checkParent, bool checkChildren)
        {
            if (disabledControls.Keys.Contains(control))
            {
                changingEnabledState++;
                control.Enabled = disabledControls[control];
                disabledControls.Remove(control);
                if (changingEnabledState > 0)
                    changingEnabledState--;
            }

            if (checkParent && control.Parent != null)
            {
                RecursiveRestoreUnlockedState(control.Parent, true, false);
            }

            if (checkChildren)
            {
                foreach (Control childControl in control.Controls)
                {
                    RecursiveRestoreUnlockedState(childControl, false, true);
                }
            }
        }

        void NonLockableControls_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reacts only while locked: an added control is unlocked with its ancestors and
            // descendants, and a removed one is locked again with respect to the remaining
            // non-lockable controls. Other actions are ignored.
            if (controlsLocked)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (Control newControl in e.NewItems)
                        {
                            RecursiveRestoreUnlockedState(newControl, true, true);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (Control oldControl in e.OldItems)
                        {
                            RecursiveSetLockedState(oldControl, true);
                        }
                        break;
                }
            }
        }
    }
}
