/*
 * DisposableBase subclass whose Dispose(bool) override releases nothing.
 */
using System.Windows;
using UtilsDisposables;

namespace UtilsWpf
{
    public class DependencyObjectDisposable: DisposableBase
    {
        protected override void Dispose(bool disposing) {
        }
    }
}
