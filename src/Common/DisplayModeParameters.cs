/*
 * Keeps the state for the buy-now prompt in registry values under one path: the install date, the
 * always-on-start flag, the last dates the prompt and the web page were shown, and three daily
 * counters. The counters are tied to the day in LastShownDate. Their getters read 0 unless that
 * date is today. Their setters first zero all three counters and stamp today when the day has
 * changed. A single shared object can be kept in Instance for other code to use.
 */
using System;
using Microsoft.Win32;

namespace ObroVik.AddIns.Common
{
    // This class stores parameters of the How many times and When DisplayMode and Expire support modes are needed
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DisplayModeParameters
    {
        // current instance of DisplayModeParameters
        private static DisplayModeParameters _instance = null;

        /// <summary>
        /// Nothing here creates this object, so it stays null until a caller assigns it.
        /// </summary>
        public static DisplayModeParameters Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Every value in this class is read and written under this registry path.
        /// </summary>
        public string RegPath = null;

        public DisplayModeParameters(string regPath)
        {
            RegPath = regPath;
        }

        /// <summary>
        /// Stamps today first, so the counter setter that called this writes its value into a fresh
        /// day.
        /// </summary>
        private void resetCounters()
        {
            LastShownDate = DateTime.Today;

            RegistryHelper.SetRegistryValue(RegPath,"countOnStartBuyNow", 0);
            RegistryHelper.SetRegistryValue(RegPath,"countOnButtonBuyNow", 0);
            RegistryHelper.SetRegistryValue(RegPath,"countNotBuyNow", 0);
        }

        public DateTime InstallDate
        {
            get 
            {
                try
                {
                    // On the first read, or when the stored value is empty, the current time is
                    // saved and returned. Any exception returns DateTime.Now without saving it.
                    object regValue = RegistryHelper.GetRegistryValue(RegPath,"installDate", null); 
                    if (regValue == null || string.IsNullOrEmpty(regValue.ToString()))
                    {
                        System.DateTime date = DateTime.Now;
                        RegistryHelper.SetRegistryValue(RegPath,"installDate", RegistryHelper.DateToString(date));
                        return date;
                    }
                    else
                        return RegistryHelper.StringToDate(regValue.ToString());
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
            set 
            {
                RegistryHelper.SetRegistryValue(RegPath,"installDate", RegistryHelper.DateToString(value));
            }
        }

        public bool StartAlways
        {
            get 
            {
                // A missing value defaults to 0 and reads as false. Only a stored 1 reads as true.
                return (int)RegistryHelper.GetRegistryValue(RegPath, "startBuyNowAlways", 0) == 1;
            }
            set 
            {
                RegistryHelper.SetRegistryValue(RegPath, "startBuyNowAlways", value?1:0);
            }
        }

        public DateTime LastShownDate
        {
            get 
            {
                // A missing or empty value gives DateTime.MinValue, which the counters treat as
                // never shown.
                object regValue = RegistryHelper.GetRegistryValue(RegPath,"lastShownBuyNow", null); 
                if (regValue == null)
                    return DateTime.MinValue;
                else if (string.IsNullOrEmpty(regValue.ToString()))
                    return DateTime.MinValue;
                else
                    return RegistryHelper.StringToDate(regValue.ToString());
            }
            set 
            {
                RegistryHelper.SetRegistryValue(RegPath,"lastShownBuyNow", RegistryHelper.DateToString(value));
            }
        }

        public DateTime LastWebPageShownDate
        {
            get
            {
                // Same rules as LastShownDate, but kept under its own key, so the two dates change
                // separately.
                object regValue = RegistryHelper.GetRegistryValue(RegPath, "lastShownWebPageBuyNow", null);
                if (regValue == null)
                    return DateTime.MinValue;
                else if (string.IsNullOrEmpty(regValue.ToString()))
                    return DateTime.MinValue;
                else
                    return RegistryHelper.StringToDate(regValue.ToString());
            }
            set
            {
                RegistryHelper.SetRegistryValue(RegPath, "lastShownWebPageBuyNow", RegistryHelper.DateToString(value));
            }
        }

        public int CountOnStartToday
        {
            get
            {
                // A count saved on an earlier day reads as 0 without touching the registry. For
                // example, a count of 3 saved yesterday returns 0 today.
                DateTime lsd = LastShownDate;
                if (lsd == DateTime.MinValue)
                    return 0;
                else if (lsd != DateTime.Today)
                    return 0;

                return (int)RegistryHelper.GetRegistryValue(RegPath,"countOnStartBuyNow", 0);
            }
            set
            {
                // On a new day, all counters are zeroed before this one is written, so a stale
                // count never mixes with today's.
                if (LastShownDate != DateTime.Today)
                    resetCounters();

                RegistryHelper.SetRegistryValue(RegPath,"countOnStartBuyNow", value);

                // Showing the prompt at start clears the count of times it was not shown.
                if (value != 0)
                    CountNotShownOnButtonToday = 0;
            }
        }

        public int CountOnButtonToday
        {
            get
            {
                DateTime lsd = LastShownDate;
                if (lsd == DateTime.MinValue)
                    return 0;
                else if (lsd != DateTime.Today)
                    return 0;

                return (int)RegistryHelper.GetRegistryValue(RegPath,"countOnButtonBuyNow", 0);
            }
            set
            {
                if (LastShownDate != DateTime.Today)
                    resetCounters();

                RegistryHelper.SetRegistryValue(RegPath,"countOnButtonBuyNow", value);

                // Same rule as the start counter: a nonzero button count clears the not-shown
                // count.
                if (value != 0)
                    CountNotShownOnButtonToday = 0;
            }
        }

        public int CountNotShownOnButtonToday
        {
            get
            {
                DateTime lsd = LastShownDate;
                if (lsd == DateTime.MinValue)
                    return 0;
                else if (lsd != DateTime.Today)
                    return 0;

                return (int)RegistryHelper.GetRegistryValue(RegPath,"countNotBuyNow", 0);
            }
            set
            {
                // Only this setter leaves the other two counters alone on the same day.
                if (LastShownDate != DateTime.Today)
                    resetCounters();

                RegistryHelper.SetRegistryValue(RegPath,"countNotBuyNow", value);
            }
        }
    }
}
