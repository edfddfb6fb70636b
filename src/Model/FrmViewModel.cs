using System;
using LorroRix.Base;

namespace LorroRix.Model
{
    /// <summary>
    /// Bindable texts for a window. Every setter raises change notification, even when the value is
    /// unchanged.
    /// </summary>
    public class FrmViewModel : NotificationObject
    {
        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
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
    }
}
