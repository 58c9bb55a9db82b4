using System;
using com.priroza.udpconfigc.UI.View;

namespace com.priroza.udpconfigc.UI.Presenter
{
    /// <summary>
    /// Ties a view to its config item, loads data lazily on activation, and removes the view when
    /// disposed.
    /// </summary>
    public abstract class ConfigPresenter : Presenter, IConfigPresenter, IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Gets a value indicating whether changes are pending
        /// that the user hasn't had a chance to save yet.
        /// </summary>
        /// <remarks>Implementations must override this property to
        /// handle the pending changes scenario.</remarks>
        public abstract bool ChangesPending
        {
            get;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigPresenter"/>
        /// class with the specified presenter factory, view, and
        /// model.
        /// 
        /// </summary>
        /// <param name="factory">A presenter factory instance</param>
        /// <param name="view">A config view instance</param>
        /// <param name="item">A model</param>
        protected ConfigPresenter(IPresenterFactory factory, IConfigView view, IConfigItem item)
            : base(factory)
        {
            ConfigItem = item;
            ConfigView = view;
        }

        /// <summary>
        /// A post-constructor initialization method.
        /// </summary>
        /// <remarks>We put all post-constructor initialization code in
        /// this method instead of in a handler, which would involve
        /// the use of magic strings. Derived classes can override
        /// this method when they need to perform post-constructor
        /// initialization.</remarks>
        public virtual void Init()
        {
            // no-op
        }

        public override void ViewDisposed()
        {
            // Once the view is gone, Activate and Remove skip it because they check for null.
            ConfigView = null;
        }

        public virtual void LoadModel()
        {
        }

        /// <summary>
        /// Gets a value indicating whether we have valid data
        /// in our model. Supports lazy model loading.
        /// </summary>
        /// <remarks>Provide a mechanism in this property for
        /// refreshing the model with the most current data.</remarks>
        public virtual bool HaveValidModel
        {
            get { return false; }
        }

        #region View/Presenter

        public IConfigItem ConfigItem
        {
            get;
            private set;
        }

        public IConfigView ConfigView
        {
            get;
            private set;
        }

        public void Activate()
        {
            if (ConfigView != null)
            {
                ConfigView.Activate();
            }
            // The base HaveValidModel always returns false, so unless a subclass overrides it,
            // every activation reloads the model.
            if (!HaveValidModel)
            {
                LoadModel();        // support lazy loading
            }
        }

        public void Remove()
        {
            if (ConfigView != null)
            {
                ConfigView.Remove();
            }
        }
        #endregion

        public virtual void DiscardChanges()
        {
            // Reloading replaces the model's contents, which drops any unsaved edits.
            LoadModel();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by this ConfigPresenter.
        /// </summary>
        /// <param name="disposing">True if this method is called programmatically, false if called by
        /// the GC.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The disposed flag makes repeat calls no-ops, so Remove runs at most once through
                // this path. The finalizer leaves the page alone: its controls belong to the UI
                // thread.
                if (disposing) Remove();
                disposed = true;
            }
        }

        #endregion

        ~ConfigPresenter()
        {
            Dispose(false);
        }

        public virtual string Title
        {
            get
            {
                return string.Format(L.sOf("{0} Configuration"), ConfigItem.Name);
            }
        }

        /// <summary>
        /// Removes an instance of IConfigItem (and all of its
        /// children) from the device tree in the main presenter.
        /// </summary>
        /// <param name="item">An instance of IConfigItem.</param>
        protected void RemoveConfigItemFromDeviceTree(IConfigItem item)
        {
            if (item != null)
            {
                // Walks up from the item's parent to the nearest RootConfigItem and removes the
                // item from that root's subtree only. If no ancestor is a root, nothing is
                // removed.
                for (IConfigItem pitem = item.ParentItem; pitem != null; pitem = pitem.ParentItem)
                {
                    var root = pitem as RootConfigItem;
                    if (root != null)
                    {
                        root.SubItems.RecursiveRemove(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Launches the default browser with the provided URL.
        /// </summary>
        /// <param name="url">A URL</param>
        protected void LaunchWebBrowser(string url)
        {
            Uri uri;

            // Only absolute http or https URLs start a process; empty, relative or other-scheme
            // strings are ignored without any error.
            if (!string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url));
                }
            }
        }
    }
}
