/*
 * Adds a title and a typed state setter to property change notification.
 */
using System;
using System.ComponentModel;

namespace LMS.Interfaces
{
	public interface IViewModel : INotifyPropertyChanged
	{
		string Title { get; set; }

		void SetState<T>(Action<T> action)
			where T : class, IViewModel;
	}
}
