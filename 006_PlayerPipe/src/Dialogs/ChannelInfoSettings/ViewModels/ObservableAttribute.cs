using System;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

/// <summary>
/// Marks a dependency property whose changes the view model treats as observable.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal sealed class ObservableAttribute : Attribute
{
}
