/*
 * Keeps the fixed boards, their display plugins and their board settings in step between the local
 * database and the shared state in CState. LoadFixBoard rebuilds CState.appData.listFixBoard and
 * CState.FixBoard from the database. It then creates every named fixed board whose id in
 * CState.FixBoard is still empty, first through LoadFixPluginBoard and then in its own loop, each
 * with default settings and, in its own loop, a plugin. The getters read the cached board by name
 * and fall back to defaults, and the update methods write to the database before changing the
 * cached entry.
 */
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Utils;

namespace LorroRix.Operation {
	public class AppFixBoard {
		public LocalDb localDb = new LocalDb();
		/// <summary>
		/// Reads CState.FixBoardName and CState.FixBoard, so both must be populated before this
		/// runs.
		/// </summary>
		public void LoadFixBoard() {
			// Only the board cache is cleared; CState.FixBoard keeps ids from earlier loads and
			// the database pass below overwrites them by name.
			CState.appData.listFixBoard.Clear();
			Dictionary<string, ModelBoard> dicFixBoard;
			localDb.TBoard.GetFixBoard(out dicFixBoard);
			List<string> listFixBoardName = StringUtil.DeepCopyJson(CState.FixBoardName.ToList());
			foreach (var board in dicFixBoard) {
				CState.FixBoard[board.Key] = board.Value.board_id;
				CState.appData.listFixBoard[board.Key] = board.Value;
			}
			// Plugin boards are created before the remaining fixed boards, and both loops see the
			// ids just written from the database.
			LoadFixPluginBoard();

			//其他固定看板
			int index = 0;
			// index counts boards created, not names visited: it rises only inside the if, so
			// names that already have an id do not move it.
			foreach (String fixBoardName in listFixBoardName) {
				if (string.IsNullOrEmpty(CState.FixBoard[fixBoardName])) {
					var newBoardId = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
					// The second board created in this pass gets state 0 and each other one gets
					// 1; e.g. with three missing names the states are 1, 0, 1.
					int state = index == 1 ? 0 : 1;
					ModelBoard mBoard = new ModelBoard {
						create_timeEx = CMethod.GetDateTimeNow(),
						modify_timeEx = CMethod.GetDateTimeNow(),
						board_id = newBoardId,
						board_name = fixBoardName,
						state = state,
						type = (int)Cenums.BoardType.Todo,
						board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { CState.allTag }, CState.contain_listDefault)
					};
					// The new id is recorded in CState.FixBoard and the board cached only when the
					// insert returns true; the plugin and settings below are created in either
					// case.
					if (localDb.TBoard.CreateFixBoard(mBoard)) {
						CState.FixBoard[fixBoardName] = newBoardId;
						CState.appData.listFixBoard.Add(fixBoardName, mBoard);
					}
					//创建插件
					var pluginId = CMethod.GetTimestampNewGuid("plugin_");
					ModelPlugin magent = new ModelPlugin();
					magent.pluginId = pluginId;
					magent.WinMode = 0;
					magent.Layout = 1;
					magent.Opacity = 0.2;
					magent.BkgColor = System.Windows.Media.Colors.Black;
					magent.FontColor = System.Windows.Media.Colors.White;
					magent.FontSize = 16;
					magent.Sorption = false;
					magent.board_id = newBoardId;
					magent.Position = string.Empty;

					// The first board created in this pass gets a CustomRoot plugin, and later
					// ones get FixSelfDefined.
					if (index == 0) {
						magent.board_type = (int)Cenums.BoardPluginType.CustomRoot;
					} else {
						magent.board_type = (int)Cenums.BoardPluginType.FixSelfDefined;
					}
					magent.create_timeEx = CMethod.GetDateTimeNow();
					// The plugin copies the board's state, so the second created board's plugin
					// also gets 0.
					magent.state = state;
					localDb.TPlugin.CreatePlugin(magent);
					CState.appData.listPlugin.Add(pluginId, magent);

					// Default settings for a new board: holidays and lunar dates shown, weather
					// hidden, timeline from 8 to 20.
					ModelBoardSetting modelBoardSetting = new ModelBoardSetting {
						board_id = newBoardId,
						WeekStart = 0,
						DisplayHoliday = true,
						DisplayLunar = true,
						RealSorption = false,
						TodoSorption = true,
						DoneSorption = false,
						DisplayWeather = (int)Cenums.BoardPluginDisplayWeather.UnDisPlay,
						WeatherAddress = string.Empty,
						WeatherLocation = string.Empty,
						HiddenMemoTime = 1,
						HiddenMemoTag = 0,
						HiddenEvents = 0,
						HiddenCountdowns = 0,
						TimeLineStart = 8,
						TimeLineEnd = 20
					};
					localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
					CState.appData.dicBoardSetting.Add(newBoardId, modelBoardSetting);

					index += 1;
				}
			}
		}

		/// <summary>
		/// 创建天气看板
		/// </summary>
		public void CreateWeatherBoard() {
			// Each call creates a new board, plugin and settings with no check for an existing
			// weather board; the board starts UnCollected while its plugin starts Collected.
			var newBoardId = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
			ModelBoard mBoard = new ModelBoard {
				create_timeEx = CMethod.GetDateTimeNow(),
				modify_timeEx = CMethod.GetDateTimeNow(),
				board_id = newBoardId,
				board_name = CString.weather,
				state = (int)Cenums.BoardState.UnCollected,
				type = (int)Cenums.BoardType.Todo,
				board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { CState.allTag }, CState.contain_listDefault)
			};
			if (localDb.TBoard.CreateFixBoard(mBoard)) {
				CState.FixBoard[CString.weather] = newBoardId;
				CState.appData.listFixBoard.Add(CString.weather, mBoard);
			}
			//创建插件
			var pluginId = CMethod.GetTimestampNewGuid("plugin_");
			ModelPlugin magent = new ModelPlugin();
			magent.pluginId = pluginId;
			magent.WinMode = 0;
			magent.Layout = 1;
			magent.Opacity = 0.2;
			magent.BkgColor = System.Windows.Media.Colors.Black;
			magent.FontColor = System.Windows.Media.Colors.White;
			magent.FontSize = 16;
			magent.Sorption = false;
			magent.board_id = newBoardId;
			magent.Position = string.Empty;
			// Always FixSelfDefined, unlike LoadFixBoard where the first created board gets
			// CustomRoot.
			magent.board_type = (int)Cenums.BoardPluginType.FixSelfDefined;
			magent.create_timeEx = CMethod.GetDateTimeNow();
			magent.state = (int)Cenums.BoardState.Collected;
			localDb.TPlugin.CreatePlugin(magent);
			CState.appData.listPlugin.Add(pluginId, magent);

			ModelBoardSetting modelBoardSetting = new ModelBoardSetting {
				board_id = newBoardId,
				WeekStart = 0,
				DisplayHoliday = true,
				DisplayLunar = true,
				RealSorption = false,
				TodoSorption = true,
				DoneSorption = false,
				DisplayWeather = (int)Cenums.BoardPluginDisplayWeather.UnDisPlay,
				WeatherAddress = string.Empty,
				WeatherLocation = string.Empty,
				HiddenMemoTime = 1,
				HiddenMemoTag = 0,
				HiddenEvents = 0,
				HiddenCountdowns = 0,
				TimeLineStart = 8,
				TimeLineEnd = 20
			};
			localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
			CState.appData.dicBoardSetting.Add(newBoardId, modelBoardSetting);
		}

		//创建待办箱插件
		public void LoadFixPluginBoard() {
			// Creates a board and settings for each name in CState.FixPluginBoardName whose id is
			// still empty; no plugin is created here.
			List<string> listFixBoardName = StringUtil.DeepCopyJson(CState.FixPluginBoardName.ToList());
			int index = 0;
			foreach (String fixBoardName in listFixBoardName) {
				if (string.IsNullOrEmpty(CState.FixBoard[fixBoardName])) {
					var newBoardId = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
					ModelBoard mBoard = new ModelBoard {
						create_timeEx = CMethod.GetDateTimeNow(),
						modify_timeEx = CMethod.GetDateTimeNow(),
						board_id = newBoardId,
						board_name = fixBoardName,
						state = (fixBoardName == "日程清单") ? (int)Cenums.BoardState.UnCollected : (int)Cenums.BoardState.Collected,
						type = (int)Cenums.BoardType.Todo,
						board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { CState.allTag }, CState.contain_listDefault)
					};
					if (localDb.TBoard.CreateFixBoard(mBoard)) {
						CState.FixBoard[fixBoardName] = newBoardId;
						CState.appData.listFixBoard.Add(fixBoardName, mBoard);
					}
					ModelBoardSetting modelBoardSetting = new ModelBoardSetting {
						board_id = newBoardId,
						WeekStart = 0,
						DisplayHoliday = true,
						DisplayLunar = true,
						RealSorption = false,
						TodoSorption = true,
						DoneSorption = false,
						DisplayWeather = (int)Cenums.BoardPluginDisplayWeather.UnDisPlay,
						WeatherAddress = string.Empty,
						WeatherLocation = string.Empty,
						HiddenMemoTime = 1,
						HiddenMemoTag = 0,
						HiddenEvents = 0,
						HiddenCountdowns = 0,
						TimeLineStart = 8,
						TimeLineEnd = 20
					};
					localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
					// The settings are cached only when no entry exists yet for the new id.
					if (!CState.appData.dicBoardSetting.ContainsKey(newBoardId)) {
						CState.appData.dicBoardSetting.Add(newBoardId, modelBoardSetting);
					}
					index += 1;
				}
			}
		}

		/// <summary>
		/// On a cache miss a board is built from appBoardData's default, created through
		/// appBoardData and cached under boardName, so later calls return that same object;
		/// CState.FixBoard is not updated.
		/// </summary>
		public ModelBoard GetFixBoard(string boardName) {
			if (CState.appData.listFixBoard.ContainsKey(boardName)) {
				return CState.appData.listFixBoard[boardName];
			}
			ModelBoard mBoard = CState.appData.appBoardData.GetDefaultBoardData();
			CState.appData.appBoardData.CreateFixBoard(mBoard);
			CState.appData.listFixBoard.Add(boardName, mBoard);
			return mBoard;
		}
		public int GetFixBoardState(string boardName) {
			if (CState.appData.listFixBoard.ContainsKey(boardName)) {
				var mBoard = CState.appData.listFixBoard[boardName];
				if (mBoard != null) {
					return mBoard.state;
				}
			}
			// A missing name and a null entry both read as UnCollected.
			return (int)Cenums.BoardState.UnCollected;
		}

		public void UpdateFixBoardState(string boardName, int state) {
			if (CState.appData.listFixBoard.ContainsKey(boardName)) {
				var mBoard = CState.appData.listFixBoard[boardName];
				if (mBoard != null) {
					// The cached object is changed in place before ModifyFixBoard persists it.
					mBoard.state = state;
					CState.appData.appBoardData.ModifyFixBoard(mBoard);
					CState.appData.listFixBoard[boardName] = mBoard;
				}
			}
		}

		public ModelBoardSetting GetBoardSetting(string boardName) {
			if (CState.appData.listFixBoard.ContainsKey(boardName)) {
				var mBoard = CState.appData.listFixBoard[boardName];
				if (mBoard != null) {
					// Settings are created lazily: a cached board with no settings gets defaults
					// that are stored in the database and the cache, so the next call hits the
					// cache.
					if (CState.appData.dicBoardSetting.ContainsKey(mBoard.board_id)) {
						return CState.appData.dicBoardSetting[mBoard.board_id];
					} else {
						var m = CState.appData.appBoardData.GetDefaultModelBoardSetting(mBoard.board_id);
						localDb.TBoardSet.CreateBoardSet(m);
						CState.appData.dicBoardSetting[mBoard.board_id] = m;
						return m;
					}
				}
			}
			// When the board is not cached, defaults for the id in CState.FixBoard are returned
			// without being stored in the database or the cache.
			return CState.appData.appBoardData.GetDefaultModelBoardSetting(CState.FixBoard[boardName]);
		}

		public void UpdateBoardSetting(string boardName, ModelBoardSetting boardSetting) {
			var mBoard = CState.appData.listFixBoard[boardName];
			if (mBoard != null) {
				// The cache key is mBoard.board_id, whatever boardSetting.board_id holds.
				localDb.TBoardSet.ModifyBoardSet(boardSetting);
				CState.appData.dicBoardSetting[mBoard.board_id] = boardSetting;
			}
		}
	}
}
