/*
 * Wraps each TimeIntervalViewModel as a node in a doubly linked row so that neighbouring intervals
 * with the same enabled state are labelled as one span. ValidateRow walks the row from its head
 * and shows a From or To label only where the enabled state changes. SetPrev and SetNext always
 * label the row's outer edges. Mouse-over lights up a node's edges and its neighbours' shared
 * edges.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Player.Pipe.Dialogs.RecordingSettings.ViewModels;
using UtilsWpf;


namespace Player.Pipe.Dialogs.RecordingSettings.Behaviors
{
    internal class LinkedTimeInterval : DependencyObject
    {
        /// <summary>
        /// Last hover state seen, so repeated notifications with the same value do nothing.
        /// </summary>
        private bool _lastIsOver;

        #region DPs

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public int? From
        {
            get => (int?)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public int? To
        {
            get => (int?)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }

        public bool ShowFrom
        {
            get => (bool)GetValue(ShowFromProperty);
            set => SetValue(ShowFromProperty, value);
        }

        public bool ShowTo
        {
            get => (bool)GetValue(ShowToProperty);
            set => SetValue(ShowToProperty, value);
        }

        public LinkedTimeInterval Prev { get; private set; }
        public LinkedTimeInterval Next { get; private set; }

        public ICommand SwichEnable { get; }

        public ICommand MouseOverCommand { get; }

        public ICommand ChangeCommand { get; }

        public TimeIntervalViewModel Interval { get; }

        /// <summary>
        /// EnabledChange is registered for this property, so every change pushes the new value into
        /// Interval and revalidates the whole row.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register<LinkedTimeInterval, bool>(nameof(Enabled), o => o.EnabledChange);
        public static readonly DependencyProperty FromProperty = PropDpEx.Register(nameof(From));
        public static readonly DependencyProperty ToProperty = PropDpEx.Register(nameof(To));
        public static readonly DependencyProperty ShowFromProperty = PropDpEx.Register(nameof(ShowFrom));
        public static readonly DependencyProperty ShowToProperty = PropDpEx.Register(nameof(ShowTo));

        #endregion


        public LinkedTimeInterval(TimeIntervalViewModel interval)
        {
            // Non-bool parameters are ignored; a bool becomes the new Enabled value.
            SwichEnable = new Microsoft.Xaml.Behaviors.Core.ActionCommand(p =>
            {
                if (p is bool val)
                {
                    Enabled = val;
                }
            });
            MouseOverCommand = new Microsoft.Xaml.Behaviors.Core.ActionCommand(p =>
            {
                if (p is bool val)
                {
                    ValidateMouseOver(val);
                }
            });
            Interval = interval;
            Enabled = interval.Enabled;
            ChangeCommand = interval.ChangeCommand;
        }

        /// <summary>
        /// Labels shared boundaries once per state change. For example, with states true, true,
        /// false: the head shows its own From. The second node matches the first, so the first's To
        /// and the second's From are cleared. The third differs, so the second's To and the third's
        /// From are shown. The tail's To comes from SetNext(null).
        /// </summary>
        public void ValidateRow()
        {
            var first = GetFirst(this);
            // The row is materialised before any values are set; Prev/Next must not form a cycle,
            // or GetFirst and GetRow never finish.
            GetRow(first).ToList().ForEach(it =>
            {
                if (it.Prev == null)
                {
                    it.SetValue(FromProperty, it.Interval.From);
                }
                else if (it.Prev.Interval.Enabled != it.Interval.Enabled)
                {
                    it.Prev.SetValue(ToProperty, it.Prev.Interval.To);
                    it.SetValue(FromProperty, it.Interval.From);
                }
                else
                {
                    it.Prev.SetValue(ToProperty, null);
                    it.SetValue(FromProperty, null);
                }
            });
        }

        public void SetPrev(LinkedTimeInterval prev)
        {
            Prev = prev;
            if (prev == null)
            {
                // A node without a predecessor starts the row, so its own From is always shown.
                SetValue(FromProperty, Interval.From);
            }
        }

        public void SetNext(LinkedTimeInterval next)
        {
            Next = next;
            if (next == null)
            {
                // A node without a successor ends the row, and ValidateRow never sets the last To,
                // so it is set here.
                SetValue(ToProperty, Interval.To);
            }
        }

        private void EnabledChange(bool val)
        {
            Interval.Enabled = val;
            ValidateRow();
        }

        private void ValidateMouseOver(bool isOver)
        {
            if (_lastIsOver == isOver)
            {
                return;
            }
            _lastIsOver = isOver;
            // Hovering one node also reveals the neighbours' touching edges, the previous node's
            // To and the next node's From, so the shared boundary shows on both sides.
            Prev?.SetValue(ShowToProperty, isOver);
            SetValue(ShowFromProperty, isOver);
            SetValue(ShowToProperty, isOver);
            Next?.SetValue(ShowFromProperty, isOver);
        }

        private IEnumerable<LinkedTimeInterval> GetRow(LinkedTimeInterval first)
        {
            var current = first;
            while (current != null)
            {
                yield return current;
                current = current.Next;
            }
        }

        private LinkedTimeInterval GetFirst(LinkedTimeInterval current)
        {
            if (current.Prev == null)
            {
                return current;
            }
            return GetFirst(current.Prev);
        }
    }
}
