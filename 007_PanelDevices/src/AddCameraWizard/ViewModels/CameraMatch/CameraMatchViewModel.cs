/*
 * Builds a searchable list of stream URI patterns from XML and reports which pattern group the
 * user picks. The constructor groups the parsed patterns by Tag into StreamUriPatternViewModel
 * rows and keeps the full set in _patterns, while Patterns holds only the rows currently shown.
 * Start wires three streams together: typed text refilters Patterns, and picking a row copies its
 * name into CameraText and yields that row's patterns. Only those pattern arrays leave the merged
 * stream, and none of the side effects run until it is subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Utils.CameraWizard;
using Loggers;
using UtilsCommon;
using UtilsWpf;
using UtilsDisposables;
namespace PanelDevices.AddCameraWizard.ViewModels.CameraMatch
{
    internal class CameraMatchViewModel : DependencyObject
    {
        public static readonly DependencyProperty CameraTextProperty =
            PropDpEx.Register<CameraMatchViewModel, string>(nameof(CameraText));

        public string CameraText
        {
            get { return (string) GetValue(CameraTextProperty); }
            set { SetValue(CameraTextProperty, value); }
        }

        public static readonly DependencyProperty PatternsProperty =
            PropDpEx.Register<CameraMatchViewModel, FastObservableCollection<StreamUriPatternViewModel>>(
                "Patterns");

        public FastObservableCollection<StreamUriPatternViewModel> Patterns
        {
            get { return (FastObservableCollection<StreamUriPatternViewModel>) GetValue(PatternsProperty); }
            set { SetValue(PatternsProperty, value); }
        }

        public static readonly DependencyProperty SelectedProperty =
            PropDpEx.Register<CameraMatchViewModel, StreamUriPatternViewModel>("Selected");

        public StreamUriPatternViewModel Selected
        {
            get { return (StreamUriPatternViewModel) GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public IObservableCommand<string> SetCameraTextCommand { get; }
        public IObservableCommand<object> SelectItemCommand { get; }

        public static readonly DependencyProperty OnKeyPressCommandProperty =
            PropDpEx.Register<CameraMatchViewModel, IObservableCommand<object>>("OnKeyPressCommand");

        public IObservableCommand<object> OnKeyPressCommand
        {
            get { return (IObservableCommand<object>) GetValue(OnKeyPressCommandProperty); }
            set { SetValue(OnKeyPressCommandProperty, value); }
        }

        private readonly IList<StreamUriPatternViewModel> _patterns;

        public CameraMatchViewModel(string xml)
        {
            var uriPatterns = new StreamUriPatternsFinder(xml).StreamUriPatterns;

            // Patterns sharing a Tag collapse into one row, named after the first pattern's Text,
            // that holds all of them; for example, three patterns with the same Tag become one row
            // whose Models has length 3.
            var patterns = uriPatterns.GroupBy(it => it.Tag)
                .Select(g => g.ToArray())
                .Where(i => i.Length > 0)
                .Select(it => new StreamUriPatternViewModel(it.First().Text, it))
                .ToArray();

            // The unfiltered master list: Patterns is only ever refilled from it, so narrowing the
            // filter and then widening it again brings rows back.
            _patterns = new List<StreamUriPatternViewModel>(patterns);

            Patterns = new FastObservableCollection<StreamUriPatternViewModel>(_patterns.ToArray());

            OnKeyPressCommand = new SubjectCommand<object>();
            SetCameraTextCommand = new SubjectCommand<string>();
            SelectItemCommand = new SubjectCommand<object>();
        }

        public IObservable<StreamUriPattern[]> Start()
        {
            // Setting CameraText here fires textChanged below when the value differs, which
            // refilters the list; this branch itself emits only null, which the final Where drops.
            var uriCameraPattern = SetCameraTextCommand.Select(it =>
            {
                CameraText = it;
                return (StreamUriPattern[]) null;
            }, e => e.Log());

            // OfType drops payloads of any other type. Choosing a row also overwrites CameraText
            // with its name, so the list is refiltered to rows whose names contain that name's
            // words.
            var uriPattern = SelectItemCommand.OfType<StreamUriPatternViewModel>()
                .Select(it =>
                {
                    Selected = it;
                    if (Selected != null)
                    {
                        CameraText = Selected.Text;
                    }

                    return Selected.Models;
                });

            // Each CameraText change rebuilds the visible rows from _patterns, keeping only those
            // whose lowercased name passes Filter for the typed terms.
            var textChanged = this.FromDependencyProperty<string>(CameraTextProperty)
                .Select(_ => CameraText)
                .DoSafe(f =>
                {
                    Loggers.LoggerEx.LogDebug1($"TEXT CHANGED!!  CameraText = {CameraText}");
                    // The text is split on spaces, then trimmed, emptied entries are dropped and
                    // the rest lowercased; for example, "  Axis  P13 " gives ["axis", "p13"], and
                    // null text gives an empty array.
                    var terms = (f?.Split(' ')
                        .Select(t => t.Trim())
                        .Where(t => !string.IsNullOrEmpty(t))
                        .Select(t => t.ToLower()) ?? new string[0]).ToArray();

                    // Selected is read before the clear and written back after the refill, so
                    // rebuilding Patterns leaves the current choice as it was.
                    var selected = Selected;

                    Patterns.ClearCollection();
                    Patterns.AddCollection(_patterns
                        .Where(i => i.Filter(terms), e => e.Log()).ToArray());
                    Selected = selected;
                }, e => e.Log())
                .Select(_ => (StreamUriPattern[]) null);

            // Only picks produce non-null arrays, so subscribers get one array per chosen row;
            // text edits only change what is shown.
            return Observable.Merge(uriCameraPattern, uriPattern, textChanged).Where(it => it != null);
        }
    }


    /// <summary>
    /// One visible row: a display name plus every pattern that shares its Tag.
    /// </summary>
    internal class StreamUriPatternViewModel : DependencyObject
    {
        private readonly string _textLow;

        public string Text { get; }
        public StreamUriPattern[] Models { get; }

        public StreamUriPatternViewModel(string name, StreamUriPattern[] models)
        {
            Models = models;
            Text = name;
            // Lowercased once here so each call to Filter compares against it without converting
            // the name again.
            _textLow = Text.ToLower();
        }

        /// <summary>
        /// Returns ContainsAll's result on the lowercased name; CameraMatchViewModel lowercases the
        /// terms too, so a term typed in capitals is compared the same way as lowercase.
        /// </summary>
        public bool Filter(string[] terms)
        {
            return _textLow.ContainsAll(terms);
        }
    }
}
