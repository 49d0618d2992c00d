/*
 * Read-only view of a campaign for binding: its display fields, its icon and its delete command,
 * with change notification through INotifyPropertyChanged.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.ComponentModel;

namespace IpnClient.ViewModel
{
    public interface ICompaign : INotifyPropertyChanged
    {
        UInt64 Id { get; }
        string Title { get; }
        string Text { get; }
        string ButtonText { get; }
        string Url { get; }
        IpnIcon Icon { get; }
        RelayCommand DeleteCommand { get; }
    }
}
