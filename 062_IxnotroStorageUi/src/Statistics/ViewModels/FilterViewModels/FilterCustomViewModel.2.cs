using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels;
using Loggers;
using PerChannelDialog.Interfaces;
using UtilsDisposables;
using UtilsLocalization;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
}
