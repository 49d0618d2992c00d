/*
 * Defines what a self-defence alert view binds to: its id, type, process name, affected path and
 * an OkCommand. ICleanup lets its owner release it.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;

namespace ActiveProtectionClient.ViewModel
{
    public interface ISelfDefenceAlertViewModel : System.ComponentModel.INotifyPropertyChanged, ICleanup
    {
        int Id { get;  }
        SelfDefenceType Type { get;  }
        string ProcessName { get;  }
        string AffectedPath { get;  }

        RelayCommand OkCommand { get; }
    }

    public enum SelfDefenceType
    {
        /// <summary>
        /// This is the only member, while REST's SelfDefenseAlertType has five.
        /// </summary>
        MbrProtection
    }
}
