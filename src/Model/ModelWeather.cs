/*
 * Holds one day's weather reading plus an optional list of alerts, each exposing a date string
 * through a nullable DateTime property. weather_date and public_time re-parse date and pubtime on
 * every read when those strings have text, so a value given to the DateTime setter only sticks
 * while the string is blank. An unparsable string is set to null as a side effect of reading.
 */
using System;
using System.Collections.Generic;

namespace LorroRix.Model
{
    /// <summary>
    /// 天气模型
    /// </summary>
    public class ModelWeather
    {
        /// <summary>
        /// Raw date text; weather_date parses it on each read and clears it if the text does not
        /// parse.
        /// </summary>
        public string date { get; set; }
        /// <summary>
        /// 天气日期
        /// </summary>
        public DateTime? weather_date {
            get {
                if (!string.IsNullOrWhiteSpace(date))
                {
                    DateTime temp;
                    // For date '2019-06-06' this yields midnight of that day; 'n/a' fails and
                    // takes the else branch.
                    if (DateTime.TryParse(date, out temp))
                    {
                        _weather_date = temp;
                    }
                    else
                    {
                        _weather_date = null;
                        date = null;//格式不对，就清空掉
                    }
                }
                return _weather_date;
            }
            set {
                // The setter leaves date untouched, so a non-blank date overrides this on the next
                // read.
                _weather_date = value;
            }
        }

        private DateTime? _weather_date;

        public int index { get; set; }
        public string skycon { get; set; }

        /// <summary>
        /// 实时温度
        /// </summary>
        public string temperature { get; set; }
        /// <summary>
        /// 当日温度
        /// </summary>
        public string dayTemperature { get; set; }

        public string keypoint { get; set; }

        /// <summary>
        /// 极端天气预警信息，每日都会返回，但是可能为null
        /// </summary>
        public List<ModelWeatherAlert> alerts { get; set; }
    }


    /// <summary>
    /// 极端天气预警信息
    /// </summary>
    public class ModelWeatherAlert
    {
        /// <summary>
        /// ModelWeather内唯一标识id
        /// </summary>
        public int index { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string tips { get; set; }
        /// <summary>
        ///  标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { set; get; }
        /// <summary>
        /// 来源
        /// </summary>
        public string source { set; get; }
        /// <summary>
        /// 发布时间
        /// </summary>
        public string pubtime { set; get; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime? public_time {
            get {
                // Same rule as weather_date: pubtime, when it has text, decides the result, and
                // the stored field is used only when pubtime is blank.
                if (!string.IsNullOrWhiteSpace(pubtime))
                {
                    DateTime temp;
                    if (DateTime.TryParse(pubtime, out temp))
                    {
                        _public_time = temp;
                    }
                    else {
                        _public_time = null;
                        pubtime = null;//格式不对，就清空掉
                    }
                }
                return _public_time; 
            }
            set {
                _public_time = value;
            }
        }

        private DateTime? _public_time;
    }
}
