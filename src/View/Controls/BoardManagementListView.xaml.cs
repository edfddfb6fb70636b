/*
 * Shows the to-do boards as a list and shows each board's count of active items that match its tag
 * filter. Boards named in a saved sort list come first, and the rest follow by creation time. On
 * load, InitBoardData rebuilds the local collection from CState.appData, stamps counts through
 * statisticsBoardTodoCount and RefreshTodo, and then binds the collection to listViewBoard on the
 * UI thread. A background task may then sync tag and list data. Clicking the add area, empty list
 * space or a board's edit action opens the board management window, and delete marks a board
 * removed unless it is the only one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View.Controls
{
	public partial class BoardManagementListView : BaseControl
	{
		/// <summary>
		/// Local collection bound to listViewBoard. It is rebuilt in InitBoardData, set to null on
		/// unload and edited directly by delete, so the visible list updates at once.
		/// </summary>
		private SortableObservableCollection<ModelBoard> listBingObsBoard = new SortableObservableCollection<ModelBoard>();

		public BoardManagementListView()
		{
			InitializeComponent();
			ResourceUtils.SetDynamicResourceKey(TbBoardMgr, TextBlock.TextProperty, "TodoBoard");
			AddGrid.Background = GlobalGdiResources.GetBrush("NAddWhite");
			// The help area is shown only when CState.sysArea is set.
			if (CState.sysArea)
			{
				GridHelp.Visibility = Visibility.Visible;
				GridHelp.Background = GlobalGdiResources.GetBrush("help");
			}
			else
			{
				GridHelp.Visibility = Visibility.Collapsed;
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				InitBoardData();
				// The tag and list sync starts only when the server sync worker is idle, and it
				// runs off the UI thread. Any exception from InitBoardData is swallowed here.
				if (!CState.syncServerData.backWork.IsBusy)
				{
					Task.Run(delegate
					{
						CState.asyncApp.asyncTag.SyncTagData();
						CState.asyncApp.asyncList.SyncListData();
					});
				}
			}
			catch (Exception)
			{
			}
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			BindingOperations.ClearAllBindings(this);
			ReleaseResources();
			// Both handlers are unsubscribed, so if this same instance is loaded again,
			// InitBoardData does not run again.
			base.Loaded -= Window_Loaded;
			base.Unloaded -= Window_Unloaded;
			GC.SuppressFinalize(this);
		}

		private void ReleaseResources()
		{
			AddGrid.Background = null;
			GridHelp.Background = null;
			listViewBoard.ItemsSource = null;
			listBingObsBoard = null;
		}

		public void InitBoardData()
		{
			// Boards start in ascending create_timeEx order.
			listBingObsBoard = new SortableObservableCollection<ModelBoard>((from item in (from d in CState.appData.listBingObsBoard
			orderby d.Value.create_timeEx
			select d).Select((KeyValuePair<string, ModelBoard> item) => item.Value)
			select item).ToList());
			if (CState.appData.mBoardSort != null)
			{
				// The saved sort list is walked from its end, and each board is moved to the
				// front. For the list [A,B,C], C is moved first, then B, then A, giving A,B,C
				// followed by the other boards by creation time. Keys with no matching board are
				// skipped.
				for (int i = 0; i < CState.appData.mBoardSort.board_sort_result_list.Count; i++)
				{
					string key = CState.appData.mBoardSort.board_sort_result_list[CState.appData.mBoardSort.board_sort_result_list.Count - 1 - i];
					if (CState.appData.listBingObsBoard.ContainsKey(key))
					{
						ModelBoard item = CState.appData.listBingObsBoard[key];
						listBingObsBoard.Remove(item);
						listBingObsBoard.Insert(0, item);
					}
				}
			}
			statisticsBoardTodoCount();
			// ItemsSource is set to null first so the list re-reads the new collection. Invoke is
			// used when this runs off the UI thread.
			if (base.Dispatcher.CheckAccess())
			{
				listViewBoard.ItemsSource = null;
				listViewBoard.ItemsSource = listBingObsBoard;
				return;
			}
			base.Dispatcher.Invoke(delegate
			{
				listViewBoard.ItemsSource = null;
				listViewBoard.ItemsSource = listBingObsBoard;
			});
		}

		private void statisticsBoardTodoCount()
		{
			foreach (ModelBoard item in listBingObsBoard)
			{
				RefreshTodo(item);
			}
			if (listBingObsBoard.Count > 0)
			{
				// RefreshTodo has already set every board's ListIndex to 2, so only the first
				// board ends up with 1.
				listBingObsBoard[0].ListIndex = 1;
			}
		}

		/// <summary>
		/// Counts the active items (state 0) in dicModelListAll that pass this board's tag filter,
		/// and stores the count as text in boardItemCount. A board no longer in appData gets "0".
		/// </summary>
		public void RefreshTodo(ModelBoard board)
		{
			SortableObservableCollection<ModelList> sortableObservableCollection = new SortableObservableCollection<ModelList>();
			if (CState.appData.listBingObsBoard.ContainsKey(board.board_id))
			{
				sortableObservableCollection.Clear();
				List<string> contain_tag = board.board_filter_rule_TagList.contain_tag;
				// Items with a stick time later than CState.dateNullDefault sort by that time,
				// others get DateTime.MaxValue and go last, and ties are broken by creation time.
				List<ModelList> data = (from itemData in CState.appData.dicModelListAll
					where itemData.Value.state == 0
					orderby itemData.Value.stick_timeEx.HasValue && !(itemData.Value.stick_timeEx.Value <= CState.dateNullDefault) ? itemData.Value.stick_timeEx.Value : DateTime.MaxValue, itemData.Value.create_timeEx
					select itemData).Select(itemData => itemData.Value).ToList();
				AppendItem2List(contain_tag, data, sortableObservableCollection);
			}
			board.boardItemCount = sortableObservableCollection.Count.ToString();
			board.ListIndex = 2;
		}

		/// <summary>
		/// A null filter, or one containing CState.allTag, accepts every item. CState.noTag accepts
		/// items whose tag_list is null or empty. Otherwise an item passes if any of its tags is in
		/// the filter. For example, the filter [noTag,"work"] accepts an untagged item and one
		/// tagged ["home","work"], but rejects one tagged ["home"].
		/// </summary>
		private void AppendItem2List(List<string> tags, List<ModelList> data, SortableObservableCollection<ModelList> listBingObs)
		{
			for (int i = 0; i < data.Count; i++)
			{
				bool flag = false;
				if (tags == null)
				{
					flag = true;
				}
				else if (tags.Contains(CState.allTag))
				{
					flag = true;
				}
				else
				{
					if (data[i].tag_list == null && tags.Contains(CState.noTag))
					{
						flag = true;
					}
					else if (data[i].tag_list != null && data[i].tag_list.Count == 0 && tags.Contains(CState.noTag))
					{
						flag = true;
					}
					if (data[i].tag_list != null)
					{
						foreach (string item in data[i].tag_list)
						{
							if (tags.Contains(item))
							{
								flag = true;
								break;
							}
						}
					}
				}
				if (flag)
				{
					listBingObs.Add(data[i]);
				}
			}
		}

		private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.notes-help.example/board-guide/")
			{
				UseShellExecute = true
			});
		}

		private void AddBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (IsVipLimit())
			{
				AddNewItem();
			}
			else
			{
				CState.windowControl.ShowMemberBenefits();
			}
		}

		private void GridBoardList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (IsVipLimit())
			{
				AddNewItem();
			}
			else
			{
				CState.windowControl.ShowMemberBenefits();
			}
		}

		/// <summary>
		/// Only clicks that land on the ScrollViewer itself, that is, empty space rather than an
		/// item, open the add window. The event is marked handled so the list does not process it
		/// further.
		/// </summary>
		private void listViewBoard_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.OriginalSource.GetType() == typeof(ScrollViewer))
			{
				if (IsVipLimit())
				{
					AddNewItem();
				}
				else
				{
					CState.windowControl.ShowMemberBenefits();
				}
				e.Handled = true;
			}
		}

		private void AddNewItem()
		{
			// An empty id opens board management for a new board.
			CState.windowControl.ShowBoardManagement("");
		}

		private bool IsVipLimit()
		{
			return true;
		}

		private void TxtBoard_EditEvent(object sender, RoutedEventArgs e)
		{
			if (!IsVipLimit())
			{
				CState.windowControl.ShowMemberBenefits();
			}
			try
			{
				ListBoxItem listBoxItem;
				// Walks up the visual tree from the clicked element to the ListBoxItem that holds
				// it, then opens board management with that board's id.
				for (DependencyObject dependencyObject = sender as DependencyObject; dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
				{
					listBoxItem = (dependencyObject as ListBoxItem);
					if (listBoxItem != null)
					{
						ModelBoard modelBoard = listBoxItem.Content as ModelBoard;
						if (modelBoard != null)
						{
							CState.windowControl.ShowBoardManagement(modelBoard.board_id);
						}
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog.Write("btnOperateHandle", ex);
			}
		}

		private void TxtBoard_DelEventEx(object sender, RoutedEventArgs e)
		{
			// A board is not deleted when one or no boards remain; instead a notice is shown.
			if (listBingObsBoard.Count <= 1)
			{
				WinMessage winMessage = new WinMessage();
				winMessage.ShowMessage(ResourceUtils.GetResource("DeleteBoardTip"), ResourceUtils.GetResource("DeleteBoardMsg"), "", ResourceUtils.GetResource("ButtonKnowText"));
				winMessage.ShowDialog();
			}
			else if (CState.appData.appSystemData.IsDeleteConfirm())
			{
				WinMessage winMessage2 = new WinMessage();
				winMessage2.ShowMessage(ResourceUtils.GetResource("DeleteTodoBoradTip"), ResourceUtils.GetResource("DeleteTodoBoardMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
				// When delete confirmation is enabled, deletion goes ahead only when the dialog
				// returns true. A null or false result keeps the board.
				bool? flag = winMessage2.ShowDialog();
				bool valueOrDefault = flag.GetValueOrDefault();
				if (flag.HasValue && valueOrDefault)
				{
					try
					{
						ListBoxItem listBoxItem;
						for (DependencyObject dependencyObject = sender as DependencyObject; dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
						{
							listBoxItem = (dependencyObject as ListBoxItem);
							if (listBoxItem != null)
							{
								ModelBoard modelBoard = listBoxItem.Content as ModelBoard;
								if (modelBoard != null)
								{
									// Deletion marks the board with state 2 and stamps its modify
									// time. It then removes the board from the local list and
									// passes it to appBoardData.DeleteBoard.
									modelBoard.state = 2;
									modelBoard.modify_timeEx = CMethod.GetDateTimeNow();
									listBingObsBoard.Remove(modelBoard);
									CState.appData.appBoardData.DeleteBoard(modelBoard);
								}
							}
						}
					}
					catch (Exception ex)
					{
						WriteLog.Write("btnOperateHandle", ex);
					}
				}
			}
			else
			{
				try
				{
					ListBoxItem listBoxItem2;
					for (DependencyObject dependencyObject2 = sender as DependencyObject; dependencyObject2 != null; dependencyObject2 = VisualTreeHelper.GetParent(dependencyObject2))
					{
						listBoxItem2 = (dependencyObject2 as ListBoxItem);
						if (listBoxItem2 != null)
						{
							ModelBoard modelBoard2 = listBoxItem2.Content as ModelBoard;
							if (modelBoard2 != null)
							{
								modelBoard2.state = 2;
								modelBoard2.modify_timeEx = CMethod.GetDateTimeNow();
								listBingObsBoard.Remove(modelBoard2);
								CState.appData.appBoardData.DeleteBoard(modelBoard2);
							}
						}
					}
				}
				catch (Exception ex2)
				{
					WriteLog.Write("btnOperateHandle", ex2);
				}
			}
		}
	}
}
