/*
 * Shows harvester tasks in a details-mode list, one row per task with name, source, completion
 * status and schedule columns. CreateJobItem builds a row from a manager, task and status but does
 * not add it; the caller adds it to Items. FindJobItem looks rows up by task ID, and the selection
 * can be read back as an item or as its task. A nested comparer, set as ListViewItemSorter, orders
 * rows by name and then by status text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using TELLERA.Harvester.HarvesterCore;
using TELLERA.Utils.Collections;

namespace TELLERA.Harvester.Console.Main
{
	public class ImportJobListView : ListView
	{
		public ImportJobListView() : base()
		{
			// Comparer<T> used through the non-generic IComparer throws on objects that are not
			// ImportJobListViewItem, so every row added here must come from CreateJobItem.
			ListViewItemSorter = ImportJobListViewItem.CreateComparer();

			Columns.Add("Name", 100);
			Columns.Add("Source", 125);
			Columns.Add("Status", 100);
			Columns.Add("Schedule", 140);

			this.FullRowSelect = true;
			this.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.HideSelection = false;
			this.MultiSelect = false;
			this.View = System.Windows.Forms.View.Details;
		}

		/// <summary>
		/// All three arguments are checked here, because the item constructor reads them without
		/// checks.
		/// </summary>
		public ListViewItem CreateJobItem(ITaskManager manager, TaskDesc job, TaskStatus status)
		{
			if (manager == null)
			{
				throw new ArgumentNullException("manager");
			}
			if (job == null)
			{
				throw new ArgumentNullException("job");
			}
			if (status == null)
			{
				throw new ArgumentNullException("status");
			}

			return new ImportJobListViewItem(manager, job, status);
		}

		public ListViewItem FindJobItem(TaskDesc job)
		{
			if (job == null)
			{
				throw new ArgumentNullException("job");
			}

			// Matching is by ID, not by reference, so a fresh TaskDesc for the same task still
			// finds its row.
			return Algorithms.Find(Algorithms.Adapt<ImportJobListViewItem>(this.Items),
				delegate(ImportJobListViewItem item)
				{
					return item.Task.ID == job.ID;
				});
		}

		public TaskDesc GetSelectedJob()
		{
			TaskDesc selJob = null;

			// This is null when nothing is selected or the selected row is of another item type.
			ImportJobListViewItem selItem = GetSelectedItemCore();
			if (selItem != null)
			{
				selJob = selItem.Task;
			}

			return selJob;
		}

		public ListViewItem GetSelectedItem()
		{
			return GetSelectedItemCore();
		}

		private ImportJobListViewItem GetSelectedItemCore()
		{
			ImportJobListViewItem selItem = null;

			// MultiSelect is off, so at most one row is selected and index 0 is that row.
			if (this.SelectedItems.Count > 0)
			{
				selItem = this.SelectedItems[0] as ImportJobListViewItem;
			}

			return selItem;
		}

		internal class ImportJobListViewItem : ListViewItem
		{
			public ImportJobListViewItem(ITaskManager manager, TaskDesc job, TaskStatus status) : base()
			{
				m_manager = manager;
				m_job = job;
				m_status = status;

				// Cell texts are worked out once, here; later changes to the task show only if a
				// setter such as Status is called.
				ImportJobDisplayInfo di = new ImportJobDisplayInfo(m_manager, job, status);
				Text = di.Name;

				m_sourceSubItem = new ListViewSubItem(this, di.Source);
				SubItems.Add(m_sourceSubItem);

				m_statusSubItem = new ListViewSubItem(this, di.Status);
				SubItems.Add(m_statusSubItem);

				m_scheduleSubItem = new ListViewSubItem(this, di.Schedule);
				SubItems.Add(m_scheduleSubItem);
			}
						
			public TaskDesc Task { get { return m_job; } }
			public string JobName { get { return Text; } set { Text = value; } }
			public string Source { get { return m_sourceSubItem.Text; } set { m_sourceSubItem.Text = value; } }
			public string Status { get { return m_statusSubItem.Text; } set { m_statusSubItem.Text = value; } }
			public string Schedule { get { return m_scheduleSubItem.Text; } set { m_scheduleSubItem.Text = value; } }

			public static IComparer CreateComparer()
			{
				return new ImportJobListViewItemComparer();
			}

			private class ImportJobDisplayInfo
			{
				public ImportJobDisplayInfo(ITaskManager manager, TaskDesc job, TaskStatus status)
				{
					m_name = job.Name;
					// Source stays empty when the parameters are not ImportTaskParameters.
					ImportTaskParameters itp = job.Parameters as ImportTaskParameters;
					if (itp != null)
					{
						m_source = itp.ImportSystemType;
					}
					// The cell shows the enum member's name, not its number.
					m_status = Enum.GetName(typeof(TaskStatus.CompletionStatus), status.Completion);
				}

				public string Name { get { return m_name; } }
				public string Source { get { return m_source; } }
				public string Status { get { return m_status; } }
				public string Schedule { get { return m_schedule; } }

				private string m_name = string.Empty;
				private string m_source = string.Empty;
				private string m_status = string.Empty;
				/// <summary>
				/// Nothing assigns this, so the Schedule column starts empty.
				/// </summary>
				private string m_schedule = string.Empty;
			}

			private ITaskManager m_manager;
			private TaskDesc m_job;
			private TaskStatus m_status;
			private ListViewSubItem m_sourceSubItem;
			private ListViewSubItem m_statusSubItem;
			private ListViewSubItem m_scheduleSubItem;

			private class ImportJobListViewItemComparer : Comparer<ImportJobListViewItem>
			{
				public override int Compare(ImportJobListViewItem x, ImportJobListViewItem y)
				{
					int result;

					// A null item sorts before any non-null item.
					if (x == null)
					{
						result = -1;
					}
					else if (y == null)
					{
						result = 1;
					}
					else
					{
						// Two rows with the same name, such as two named "Daily", are then ordered
						// by their status texts in the current culture.
						result = string.Compare(x.JobName, y.JobName, StringComparison.CurrentCulture);
						if (result == 0)
						{
							result = string.Compare(x.Status, y.Status, StringComparison.CurrentCulture);
						}
					}

					return result;
				}
			}
		}
	}
}
