/*
 * Bindable window texts (titles, description, version and url) plus the VIP days and recharge
 * texts. Every setter stores the value and then passes the property's exact name to
 * RaisePropertyChanged from NotificationObject. The name strings must match the property names, or
 * bound views are not told about the change.
 */
using System;
using LorroRix.Base;

namespace LorroRix.Model
{
    public class FrmViewModel : NotificationObject
    {
        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                // The notification is raised on every assignment, even when the new value equals
                // the old one. Renaming the property without changing this string breaks the
                // update.
                RaisePropertyChanged("Title");
            }
        }

        private string describe;
        public string Describe
        {
            get { return describe; }
            set
            {
                describe = value;
                RaisePropertyChanged("Describe");
            }
        }

        private string titleLogin;
        public string TitleLogin
        {
            get { return titleLogin; }
            set
            {
                titleLogin = value;
                RaisePropertyChanged("TitleLogin");
            }
        }

        private string version;
        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                RaisePropertyChanged("Version");
            }
        }

        private string url;
        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                RaisePropertyChanged("Url");
            }
        }

        // The older settings and recharge windows' texts.
        private int _mVipDays;
        public int mVipDays
        {
            get { return _mVipDays; }
            set
            {
                _mVipDays = value;
                // The notification name keeps the lower-case m prefix so that it matches the
                // property name exactly.
                RaisePropertyChanged("mVipDays");
            }
        }

        private string _mRechargeTip;
        public string mRechargeTip
        {
            get { return _mRechargeTip; }
            set
            {
                _mRechargeTip = value;
                RaisePropertyChanged("mRechargeTip");
            }
        }

        private string _mTxtRechargeAmountInfo;
        public string mTxtRechargeAmountInfo
        {
            get { return _mTxtRechargeAmountInfo; }
            set
            {
                _mTxtRechargeAmountInfo = value;
                RaisePropertyChanged("mTxtRechargeAmountInfo");
            }
        }
    }
}
