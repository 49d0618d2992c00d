/*
 * Holds graph points of watched, total and alert values and keeps MaxValue equal to the largest
 * TotalProcesses in the collection. MaxValue is recomputed after each insert or replacement, and a
 * PropertyChanged event fires only when its value moves.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ActiveProtectionClient.ViewModel
{
    using System.Collections.ObjectModel;

    public struct GraphData
    {
        public int WatchedProcesses { get; set; }
        public int TotalProcesses { get; set; }
        public bool AlertReceived { get; set; }

        public bool Equals(GraphData other)
        {
            return WatchedProcesses == other.WatchedProcesses && TotalProcesses == other.TotalProcesses && AlertReceived == other.AlertReceived;
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiply-and-XOR combine; unchecked lets the products wrap. Example: 1, 2, false
                // gives 397^2 = 399, then 399*397 = 158403, and XOR 0 leaves 158403.
                var hashCode = WatchedProcesses;
                hashCode = (hashCode * 397) ^ TotalProcesses;
                hashCode = (hashCode * 397) ^ AlertReceived.GetHashCode();
                return hashCode;
            }
        }
    }

    public class ProtectionDataCollection : ObservableCollection<GraphData>
    {
        private int _maxValue;

        public ProtectionDataCollection(IEnumerable<GraphData> items) : base(items)
        {
            // Example: totals of 5, 12 and 8 give a MaxValue of 12; an empty source gives 0.
            MaxValue = Count > 0 ? this.Max(x => x.TotalProcesses) : 0;
        }

        /// <summary>
        /// Starts empty with the list pre-sized, so MaxValue stays at its default of 0.
        /// </summary>
        public ProtectionDataCollection(int capacity) : base(new List<GraphData>(capacity)) { }

        protected override void InsertItem(int index, GraphData item)
        {
            base.InsertItem(index, item);
            MaxValue = Count > 0 ? this.Max(x => x.TotalProcesses) : 0;
        }
        protected override void SetItem(int index, GraphData item)
        {
            base.SetItem(index, item);
            MaxValue = Count > 0 ? this.Max(x => x.TotalProcesses): 0;
        }

        //const for minimal bar rendered height in percent
        public double MinPercent
        {
            get { return 0.1; }
        }
        public int MaxValue
        {
            get { return _maxValue; }
            private set
            {
                if (_maxValue == value) return;
                _maxValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxValue"));
            }
        }
    }
}
