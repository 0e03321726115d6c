using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Util.PropertyChanged {
	/// <summary>
	/// Base of the bindable classes: every setter reports its own property name.
	/// </summary>
	public class ModelBase : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for <paramref name="name"/>; <paramref name="newValue"/> is only informational.
		/// </summary>
		public virtual void OnPropertyChanged([CallerMemberName] string name = null, object newValue = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
