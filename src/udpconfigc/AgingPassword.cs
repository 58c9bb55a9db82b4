namespace com.priroza.udpconfigc
{
    using System;
    using System.Threading;

    /// <summary>
    /// Aging password, invalidated after a certain time of inactivity.
    /// </summary>
    public class AgingPassword
    {
        private string password = null;
        DateTime lastUsed = DateTime.MinValue;
        private TimeSpan timeout = TimeSpan.Zero;
        private Timer expiryTimer;
        private SynchronizationContext synchronizationContext;

        #region Events

        public delegate void PasswordChangedEventHandler(Object sender);

        /// <summary>
        /// Gets fired when the <code>Password</code> is changed.
        /// </summary>
        public event PasswordChangedEventHandler PasswordChanged;

        /// <summary>
        /// Gets fired when the password is invalidated, e.g. due to timeout expiration.
        /// </summary>
        public event PasswordChangedEventHandler PasswordInvalidated;

        #endregion // Events

        /// <summary>
        /// Initializes a new AgingPassword with a default timeout of 5 minutes.
        /// </summary>
        public AgingPassword() : this(TimeSpan.FromMinutes(5)) { }

        /// <summary>
        /// Initializes a new AgingPassword.
        /// </summary>
        /// <param name="timeout">Timeout for resetting the password.</param>
        public AgingPassword(TimeSpan timeout)
        {
            // TimeSpan.Zero expires the password on the next read after setting it, because
            // lastUsed + timeout is then already in the past.
            this.timeout = timeout;
        }

        /// <summary>
        /// The aging password that is erased after it is not used for the timeout.
        /// </summary>
        /// <seealso cref="Invalidate()"/>
        public String Password
        {
            get
            {
                // A null or empty password counts as expired, so reading it also raises
                // PasswordInvalidated. Each successful read restarts the timeout, so the password
                // lives as long as it keeps being used.
                if (String.IsNullOrEmpty(password) || lastUsed + timeout < DateTime.Now)
                {
                    // invalidate password

                    Invalidate();
                }
                else
                {
                    // refresh timeout

                    Touch();
                }

                return password;
            }
            set
            {
                // Setting refreshes the timeout even when the value is unchanged, but
                // PasswordChanged fires only on a real change.
                Touch();

                if (password != value)
                {
                    password = value;

                    OnPasswordChanged();
                }
            }
        }

        /// <summary>
        /// Invalidates the password.
        /// Having this function shortens the zone of vulnerability.
        /// </summary>
        public void Invalidate()
        {
            // PasswordChanged fires only if a password was held; PasswordInvalidated fires on
            // every call, including repeated reads of an empty password.
            if (password != null)
            {
                password = null;
                OnPasswordChanged();
            }

            OnPasswordInvalidated();
        }

        /// <summary>
        /// Marks the password as used now. Once it is left unused for the timeout, it is
        /// invalidated on the thread that used it last, so the page locks without being asked.
        /// </summary>
        private void Touch()
        {
            lastUsed = DateTime.Now;
            synchronizationContext = SynchronizationContext.Current;
            if (expiryTimer == null)
            {
                expiryTimer = new Timer(delegate
                {
                    if (synchronizationContext != null)
                    {
                        synchronizationContext.Post(delegate { CheckExpiry(); }, null);
                    }
                    else
                    {
                        CheckExpiry();
                    }
                });
            }
            expiryTimer.Change(timeout, System.Threading.Timeout.InfiniteTimeSpan);
        }

        private void CheckExpiry()
        {
            if (password != null)
            {
                TimeSpan left = lastUsed + timeout - DateTime.Now;
                if (left < TimeSpan.Zero)
                {
                    Invalidate();
                }
                else
                {
                    // The timer fired early, or the password was used meanwhile.
                    expiryTimer.Change(left + TimeSpan.FromMilliseconds(1), System.Threading.Timeout.InfiniteTimeSpan);
                }
            }
        }

        #region Event Invocators

        private void OnPasswordChanged()
        {
            if (PasswordChanged != null)
            {
                PasswordChanged(this);
            }
        }

        private void OnPasswordInvalidated()
        {
            if (PasswordInvalidated != null)
            {
                PasswordInvalidated(this);
            }
        }

        #endregion
    }
}
