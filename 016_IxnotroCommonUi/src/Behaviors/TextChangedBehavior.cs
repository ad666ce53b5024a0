/*
 * Runs the bound command with the TextBox's text on each text change, always using the latest
 * Command value.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Loggers;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors
{
	/// <summary>
	/// テキスト変更の際に動作を呼び出す振る舞いを提供する
	/// </summary>
	public class TextChangedBehavior : ReloadBehavior<TextBox>
	{
		public static readonly DependencyProperty CommandProperty = PropDpEx.Register(nameof(Command));

		public ICommand Command
		{
			get => (ICommand) this.GetValue(CommandProperty);
			set => this.SetValue(CommandProperty, value);
		}

		public TextChangedBehavior() : base(CommandProperty)
		{
		}

		protected override IDisposable RunAction()
		{
			// StartWith covers the value already set before any change notice, and Switch drops
			// the old command's text subscription when Command changes. A null command is skipped;
			// an error is logged and ends the stream.
			return this.FromDependencyProperty<ICommand>(CommandProperty)
				.StartWith(this.Command)
				.Select(cmd => this.AssociatedObject.ObserveTextChanged().Select(_ => cmd))
				.Switch()
				.Subscribe(cmd => { cmd?.Execute(this.AssociatedObject.Text); }, ex => { ex.Log(); });
		}
	}
}
