/*
 * Defines three notification kinds, Error, Warning and Info, numbered 0, 1 and 2 by default.
 */
using UtilsCommon;

namespace NotificationService.Contract
{
    public enum NotificationType
    {
        Error,
        Warning,
        Info
    }
}
