using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Loggers;
using UtilsDisposables;
using UtilsLocalization;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
}
