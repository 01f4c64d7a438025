/*
 * Shared base for the JSON data containers. It carries the identifier and property-change
 * notification, plus a number formatter for display.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DilGui.Model
{
    /// <summary>
    /// Base container that implements INotifyPropertyChanged interface for all the measurement classes. 
    /// </summary>
    public class BaseContainer : INotifyPropertyChanged
    {
        [JsonProperty("ID")]
        public string Path { get; set; }
        #region Interface Implemenation
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public void RaisePropertyChanged([CallerMemberName] string caller = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }

        public string NumToStr(double num)
        {
            // The 0.## pattern keeps at most two decimals and drops trailing zeros, so 3.14159
            // gives "3.14" and 2.0 gives "2".
            return string.Format("{0:0.##}", num);
        }
    }
}
