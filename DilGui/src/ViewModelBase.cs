/*
 * Base for view models, raising INotifyPropertyChanged events. It also signals window closing
 * through a bindable flag that changes value on every close request.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace DilGui {
	public class ViewModelBase : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raise the property changed event
		/// </summary>
		/// <param name="caller">The member that was changed</param>
		public void RaisePropertyChanged([CallerMemberName] string caller = "") {
			// CallerMemberName fills caller with the calling property's name, so setters can call
			// this without arguments.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(caller));
		}

		private bool? _CloseWindowFlag;
		/// <summary>
		/// The setter announces the change under the name "CloseWindow", not the property name, so
		/// listeners must watch that name.
		/// </summary>
		public bool? CloseWindowFlag {
			get { return _CloseWindowFlag; }
			set {
				_CloseWindowFlag = value;
				RaisePropertyChanged("CloseWindow");
			}
		}

		/// <summary>
		/// Queued on the application dispatcher at Background priority. The flag goes null→true,
		/// true→false and false→true, so every call changes it and raises the notification.
		/// </summary>
		public virtual void CloseWindow(bool? result = true) {
			Application.Current.Dispatcher.BeginInvoke(
				 DispatcherPriority.Background,
				 new Action(() => { CloseWindowFlag = (CloseWindowFlag.HasValue) ? (CloseWindowFlag.Value == true ? (bool?)false : (bool?)true) : (bool?)true; }));
		}
	}
}
