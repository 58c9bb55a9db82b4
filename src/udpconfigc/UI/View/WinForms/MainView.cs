/*
 * Shows the device tree on the left and the titled configuration panel on the right of a split
 * container, and keeps the container's minimum sizes at the preferred sizes of its two sides.
 * Layout and resize events recompute these minimums. While the user drags the splitter, the right
 * panel's minimum is lifted; it is restored afterwards, and the parent form is widened if the
 * chosen position would leave the right panel too narrow. A language change resets the heading and
 * lets the presenter put the page title back.
 */
using System;
using System.Windows.Forms;
using com.priroza.udpconfigc.UI.Presenter;
using System.Drawing;

namespace com.priroza.udpconfigc.UI.View.WinForms
{
	public class MainViewPresenter : View<IMainPresenter>
	{
		public MainViewPresenter() : base()
		{
		}

	}

	public partial class MainView : MainViewPresenter, IMainView, ILocalizableComponent
	{
		private L.AutoUpdater localizationUpdater;

		public MainView() : base()
		{
			this.InitializeComponent();
			this.Disposed += new EventHandler(this.MainView_Disposed);
			this.localizationUpdater = new L.AutoUpdater(this);
		}

		void MainView_Disposed(object sender, EventArgs e)
		{
			// Lets the presenter drop its view reference.
			this.Presenter.ViewDisposed();
		}

		public void LocalizeComponent()
		{
			// Reset first; the presenter then puts the current page's title back, if there is one.
			this.labelConfigTitle.Text = L.sOf("Appliance Finder");

			if (Presenter != null)
			{
				Presenter.LocalizationChanged();
			}
		}

		// views

		public DeviceTreeView DeviceTree
		{
			get { return this.deviceTreeView; }
		}

		public Control ConfigControlPanel
		{
			get { return this.panelConfig; }
		}

		#region IMainView Member

		string IMainView.ConfigTitle
		{
			get
			{
				return this.labelConfigTitle.Text;
			}
			set
			{
				this.labelConfigTitle.Text = value;
			}
		}

		#endregion

		private void UpdateSplitContainerMinimumSize()
		{
			Size configPanelLayoutSize = this.tableLayoutPanelConfig.PreferredSize;
			Size treeViewLayoutSize = this.deviceTreeView.PreferredSize;
			int height = (configPanelLayoutSize.Height > treeViewLayoutSize.Height) ? configPanelLayoutSize.Height : treeViewLayoutSize.Height;

			this.splitContainer.SuspendLayout();

			// The width adds up both preferred widths plus the splitter; for example, 180 + 300 +
			// 4 gives 484.
			this.splitContainer.MinimumSize = new Size(treeViewLayoutSize.Width + configPanelLayoutSize.Width + splitContainer.SplitterWidth, height);
			this.splitContainer.Panel1MinSize = treeViewLayoutSize.Width;
			this.splitContainer.Panel2MinSize = configPanelLayoutSize.Width;
			if (this.splitContainer.Panel2.ClientSize.Width < this.splitContainer.Panel2MinSize)
			{
				// Moves the splitter left so the right panel reaches its minimum; for example, a
				// width of 500 with a minimum of 300 puts it at 200.
				this.splitContainer.SplitterDistance = this.splitContainer.Width - this.splitContainer.Panel2MinSize;
			}

			this.splitContainer.ResumeLayout();
			this.splitContainer.PerformLayout();
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// The preferred size is the minimum computed from both sides.
			return this.splitContainer.MinimumSize;
		}

		private void MainView_Layout(object sender, LayoutEventArgs e)
		{
			UpdateSplitContainerMinimumSize();
		}

		private void MainView_Resize(object sender, EventArgs e)
		{
			UpdateSplitContainerMinimumSize();

			if (this.splitContainer.Width - this.splitContainer.SplitterDistance < this.splitContainer.Panel2MinSize)
			{
				this.splitContainer.SplitterDistance = this.splitContainer.Width - this.splitContainer.Panel2MinSize;
			}
		}

		private void tableLayoutPanelConfig_Layout(object sender, LayoutEventArgs e)
		{
			UpdateSplitContainerMinimumSize();
		}

		int panel2MinSize = 0;
		int desiredSplitterDistance = 0;
		bool handleSplitterMoveEvents = true;

		private void splitContainer_SplitterMoving(object sender, SplitterCancelEventArgs e)
		{
			if (this.handleSplitterMoveEvents)
			{
				// Zero means nothing is saved yet, so the real minimum is stored only once per
				// drag before the limit is lifted.
				if (this.panel2MinSize == 0)
				{
					this.panel2MinSize = this.splitContainer.Panel2MinSize;
					this.splitContainer.Panel2MinSize = 0;
				}
				this.desiredSplitterDistance = e.SplitX;
			}
		}

		private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (this.handleSplitterMoveEvents)
			{
				// Setting SplitterDistance below can raise SplitterMoved again; this flag stops
				// that call from re-entering.
				this.handleSplitterMoveEvents = false;

				int maxSplitterLeft = this.desiredSplitterDistance + panel2MinSize;
				if (this.ClientSize.Width <= maxSplitterLeft)
				{
					// For example, a desired distance of 300 and a minimum of 250 need 550; a
					// client width of 500 widens the form by 50.
					int d = maxSplitterLeft - this.ClientSize.Width;
					this.ParentForm.Width += d;
				}

				if (this.panel2MinSize != 0)
				{
					this.splitContainer.Panel2MinSize = this.panel2MinSize;
				}

				this.splitContainer.SplitterDistance = this.desiredSplitterDistance;
				this.panel2MinSize = 0;

				foreach (Control c in this.splitContainer.Panel2.Controls)
				{
					// Makes every control in the right panel fill the panel's new client area.
					c.Size = this.splitContainer.Panel2.ClientSize;
				}

				this.handleSplitterMoveEvents = true;
			}
		}
	}
}
