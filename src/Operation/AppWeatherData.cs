/*
 * Fetches, caches and serves the weather forecast for the weather board. Each fetch prefers
 * CState.deviceLocation, writing it into the board setting, and otherwise uses the stored
 * WeatherLocation. A non-empty result replaces both the TWeather table and the caller's list and
 * sets CState.isUpdateWeather. A failed fetch clears that flag and may arm a retry timer that
 * backs off through 5, 15 and 30 seconds, then every 6 hours. RefreshWeatherList and
 * RefreshNowWeather throttle themselves with success times kept in this instance.
 */
using System;
using System.Collections.Generic;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Operation
{
    public class AppWeatherData
    {
        LocalDb localDb = new LocalDb();
        ApiV5 apiV5 = new ApiV5();

        /// <summary>
        /// One timer is shared by all retries. Besides the tick handler, only ScheduleWeatherRetry
        /// and ClearWeatherRetry create or drop it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer updateWeatherDt;

        /// <summary>
        /// Count of consecutive retries scheduled. A successful RefreshWeatherList or
        /// RefreshWeatherListEx resets it to 0 through ClearWeatherRetry.
        /// </summary>
        private int _weatherRetryCount = 0;
        /// <summary>
        /// Seconds to wait before the 1st, 2nd and 3rd retry.
        /// </summary>
        private static readonly int[] _retryDelays = new int[] { 5, 15, 30 };

        /// <summary>
        /// Success times used as throttles. Both are null until the first success, so the first
        /// call is never throttled.
        /// </summary>
        private DateTime? lastFullRefreshTime = null;
        private DateTime? lastNowRefreshTime = null;

        private void ScheduleWeatherRetry()
        {
            // While the network is marked disconnected nothing is scheduled, and the count stays
            // as it is.
            if (CState.isNetworkDisconnected) return;

            // The count is saved because ClearWeatherRetry resets it to 0 while stopping the old
            // timer; it is then restored plus one. Trace: failures 1, 2 and 3 wait 5, 15 and 30
            // seconds, and the 4th and later failures wait 6 hours.
            int retryCount = _weatherRetryCount;
            ClearWeatherRetry();
            _weatherRetryCount = retryCount + 1;

            if (_weatherRetryCount <= _retryDelays.Length)
            {
                updateWeatherDt = new System.Windows.Threading.DispatcherTimer();
                updateWeatherDt.Interval = TimeSpan.FromSeconds(_retryDelays[_weatherRetryCount - 1]);
                updateWeatherDt.Tick += new EventHandler(UpdateWeatherDt_Tick);
                updateWeatherDt.Start();
            }
            else
            {
                updateWeatherDt = new System.Windows.Threading.DispatcherTimer();
                updateWeatherDt.Interval = new TimeSpan(6, 0, 0);
                updateWeatherDt.Tick += new EventHandler(UpdateWeatherDt_Tick);
                updateWeatherDt.Start();
            }
        }

        private void ClearWeatherRetry()
        {
            _weatherRetryCount = 0;
            if (updateWeatherDt != null)
            {
                updateWeatherDt.Tick -= new EventHandler(UpdateWeatherDt_Tick);
                updateWeatherDt.Stop();
                updateWeatherDt = null;
            }
        }

        public void LoadWeatherData(List<ModelWeather> weathers)
        {
            // The caller's list is emptied up front. After a failed fetch or with no location it
            // stays empty, while the database cache is deleted only in the no-location case.
            weathers.Clear();            
            // With no device location, the location saved in the weather board setting is used. If
            // that is empty too, the cached forecast is removed and nothing is fetched.
            if (string.IsNullOrEmpty(CState.deviceLocation))
            {
                var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);

                if (!string.IsNullOrEmpty(weatherSetting.WeatherLocation))
                {
                    List<ModelWeather> weatherList = apiV5.ApiWeather.GetWeatherList(weatherSetting.WeatherLocation);
                    if (weatherList != null && weatherList.Count > 0)
                    {
                        CState.isUpdateWeather = true;
                        // Old rows are deleted only after a non-empty result, so a failed fetch
                        // keeps the previous cache in the database.
                        DeleteWeatherList();
                        localDb.TWeather.CreateWeatherList(weatherList);
                        foreach (var weather in weatherList)
                            weathers.Add(weather);
                    }
                    else
                    {
                        CState.isUpdateWeather = false;
                        if (apiV5.ApiWeather.IsRetryable) ScheduleWeatherRetry();
                    }
                    return;
                }
                else
                {
                    DeleteWeatherList();
                    return;
                }
            }
            else
            {
                var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);
                // The device location wins and is saved into the board setting, so
                // RefreshNowWeather, which reads only the setting, uses it too.
                weatherSetting.WeatherLocation = CState.deviceLocation;
                CState.appData.appFixBoard.UpdateBoardSetting(CString.weather, weatherSetting);
                List<ModelWeather> weatherList = apiV5.ApiWeather.GetWeatherList(weatherSetting.WeatherLocation);
                if (weatherList != null && weatherList.Count > 0)
                {
                    CState.isUpdateWeather = true;
                    DeleteWeatherList();
                    localDb.TWeather.CreateWeatherList(weatherList);
                    foreach (var weather in weatherList)
                        weathers.Add(weather);
                }
                else
                {
                    CState.isUpdateWeather = false;
                    if (!CState.isNetworkDisconnected && apiV5.ApiWeather.IsRetryable) ScheduleWeatherRetry();
                }
            }
        }

        public List<ModelWeather> GetWeatherList()
        {
            List<ModelWeather> weathers;
            // Reads the cached forecast from the TWeather table through its out parameter, with no
            // network call.
            localDb.TWeather.GetWeatherList(out weathers);
            return weathers;
        }

        public void RefreshWeatherList(List<ModelWeather> weathers)
        {
            // Skips the network when lastFullRefreshTime falls on today's date and the caller's
            // list has data. For example, after a refresh at 09:00 a call at 23:00 returns at
            // once, but a call after midnight fetches again.
            if (lastFullRefreshTime.HasValue &&
                lastFullRefreshTime.Value.Date == CMethod.GetDateTimeNow().Date &&
                weathers != null && weathers.Count > 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(CState.deviceLocation))
            {
                var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);
                if (!string.IsNullOrEmpty(weatherSetting.WeatherLocation))
                {
                    List<ModelWeather> weatherList = apiV5.ApiWeather.GetWeatherList(weatherSetting.WeatherLocation);
                    if (weatherList != null && weatherList.Count > 0)
                    {
                        CState.isUpdateWeather = true;
                        lastFullRefreshTime = CMethod.GetDateTimeNow();
                        ClearWeatherRetry();
                        // On success the caller's list is cleared and refilled and the retry state
                        // is dropped. On failure the caller keeps its current items.
                        weathers.Clear();
                        DeleteWeatherList();
                        localDb.TWeather.CreateWeatherList(weatherList);
                        if (weatherList != null)
                            foreach (var weather in weatherList)
                                weathers.Add(weather);
                    }
                    else
                    {
                        CState.isUpdateWeather = false;
                        if (apiV5.ApiWeather.IsRetryable) ScheduleWeatherRetry();
                    }
                    return;
                }
                else
                {
                    DeleteWeatherList();
                    return;
                }
            }
            else
            {
                var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);
                weatherSetting.WeatherLocation = CState.deviceLocation;
                CState.appData.appFixBoard.UpdateBoardSetting(CString.weather, weatherSetting);

                List<ModelWeather> weatherList = apiV5.ApiWeather.GetWeatherList(weatherSetting.WeatherLocation);
                if (weatherList != null && weatherList.Count > 0)
                {
                    CState.isUpdateWeather = true;
                    ClearWeatherRetry();
                    weathers.Clear();
                    DeleteWeatherList();
                    localDb.TWeather.CreateWeatherList(weatherList);
                    if (weatherList != null)
                        foreach (var weather in weatherList)
                            weathers.Add(weather);
                    return;
                }
                else
                {
                    CState.isUpdateWeather = false;
                    if (!CState.isNetworkDisconnected && apiV5.ApiWeather.IsRetryable) ScheduleWeatherRetry();
                }
            }
        }

        void UpdateWeatherDt_Tick(object sender, EventArgs e)
        {
            // Refreshes only while the login is valid and mVipDays is positive, handing the work
            // to CMethod.RefreshWeatherEx; on that path the timer is not stopped here and keeps
            // firing at its interval. Otherwise the timer is detached and dropped, and the retry
            // count is left unchanged.
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                CMethod cMethod = new CMethod();
                cMethod.RefreshWeatherEx();
            }
            else
            {
                if (updateWeatherDt != null)
                {
                    updateWeatherDt.Tick -= new EventHandler(UpdateWeatherDt_Tick);
                    updateWeatherDt.Stop();
                    updateWeatherDt = null;
                }
            }
        }

        /// <summary>
        /// Same fetch-and-replace as RefreshWeatherList but with no same-day check, so it calls the
        /// API whenever a location exists. In the device-location branch, a failure clears
        /// isUpdateWeather without scheduling a retry.
        /// </summary>
        public void RefreshWeatherListEx(List<ModelWeather> weathers)
        {
            if (string.IsNullOrEmpty(CState.deviceLocation))
            {
                var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);
                if (!string.IsNullOrEmpty(weatherSetting.WeatherLocation))
                {
                    List<ModelWeather> weatherList = apiV5.ApiWeather.GetWeatherList(weatherSetting.WeatherLocation);
                    if (weatherList != null && weatherList.Count > 0)
                    {
                        CState.isUpdateWeather = true;
                        lastFullRefreshTime = CMethod.GetDateTimeNow();
                        ClearWeatherRetry();
                        weathers.Clear();
                        DeleteWeatherList();
                        localDb.TWeather.CreateWeatherList(weatherList);
                        if (weatherList != null)
                            foreach (var weather in weatherList)
                                weathers.Add(weather);
                    }
                    else
                    {
                        CState.isUpdateWeather = false;
                        if (apiV5.ApiWeather.IsRetryable) ScheduleWeatherRetry();
                    }
                    return;
                }
                else
                {
                    DeleteWeatherList();
                    return;
                }
            }
            else
            {
                var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);
                weatherSetting.WeatherLocation = CState.deviceLocation;
                CState.appData.appFixBoard.UpdateBoardSetting(CString.weather, weatherSetting);

                List<ModelWeather> weatherList = apiV5.ApiWeather.GetWeatherList(weatherSetting.WeatherLocation);
                if (weatherList != null && weatherList.Count > 0)
                {
                    CState.isUpdateWeather = true;
                    ClearWeatherRetry();
                    weathers.Clear();
                    DeleteWeatherList();
                    localDb.TWeather.CreateWeatherList(weatherList);
                    if (weatherList != null)
                        foreach (var weather in weatherList)
                            weathers.Add(weather);
                }
                else
                {
                    CState.isUpdateWeather = false;
                }
            }
        }

        public void RefreshNowWeather(List<ModelWeather> weathers)
        {
            // Current conditions are refetched at most every 6 hours while the list has data. For
            // example, after a refresh at 08:00, a call at 13:00 (5 hours later) returns, and one
            // at 14:30 proceeds.
            if (lastNowRefreshTime.HasValue &&
                (CMethod.GetDateTimeNow() - lastNowRefreshTime.Value).TotalHours < 6 &&
                weathers != null && weathers.Count > 0)
            {
                return;
            }
            // Without a cached forecast there is no entry at index 0 to replace, so a full refresh
            // is done instead.
            if (CState.appData.weatherList == null || CState.appData.weatherList.Count == 0 || weathers.Count == 0)
            {
                RefreshWeatherList(weathers);
                return;
            }
            var weatherSetting = CState.appData.appFixBoard.GetBoardSetting(CString.weather);
            if (!string.IsNullOrEmpty(weatherSetting.WeatherLocation))
            {
                DateTime now = CMethod.GetDateTimeNow();
                ModelWeather nowWeather = apiV5.ApiWeather.GetNowWeather(weatherSetting.WeatherLocation);
                if (nowWeather != null)
                {
                    lastNowRefreshTime = CMethod.GetDateTimeNow();
                    // The fetched entry is stamped with today's date at 00:00:00. It replaces
                    // index 0 in the caller's list and, through ModifyNowWeather, in the database.
                    nowWeather.date = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0).ToString("yyyy-MM-dd HH:mm:ss");
                    weathers[0] = nowWeather;
                    localDb.TWeather.ModifyNowWeather(nowWeather);
                }
            }
        }

        /// <summary>
        /// ClearWeatherList and DeleteWeatherList perform the same two steps, on the in-memory list
        /// and the TWeather table, in opposite order.
        /// </summary>
        public void ClearWeatherList()
        {
            CState.appData.weatherList.Clear();
            localDb.TWeather.DeleteWeatherList();
        }

        public void DeleteWeatherList()
        {
            localDb.TWeather.DeleteWeatherList();
            CState.appData.weatherList.Clear();
        }

    }
}
