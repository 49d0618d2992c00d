/*
 * Two kinds of backup selection: Folder, which is the default zero value, and File.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using BackupClient.Service;

namespace BackupClient.ViewModel
{
    public enum BackupSelectionType
    {
        Folder,
        File
    }
}
