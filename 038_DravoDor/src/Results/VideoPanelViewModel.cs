using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.PanelVideoChannels.Models;
using UtilsCommon;

namespace DravoDor.Results
{
  /// <summary>
  ///   Возвращаемый результат при взаимодействии с <see cref="DravoDor.PanelVideoChannels.VideoPanelViewModel"/>
  /// </summary>
  public class VideoPanelViewModel : DependencyObject
  {
    /// <summary>
    /// Outcomes of a single video panel; note the Match order differs from the layout types:
    /// doubleClick, swapChannels, remove, showVideoArchive, while the param docs list
    /// showVideoArchive before remove.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      /// Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="doubleClick"></param>
      /// <param name="swapChannels"></param>
      /// <param name="showVideoArchive"></param>
      /// <param name="remove"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<Unit, T> doubleClick, Func<SwapModel, T> swapChannels, Func<Id<ICoreChannelConfigModel>, T> remove, Func<ChanIdValueRecord<Guid>, T> showVideoArchive);


      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // SkipResult never passes this filter, so downstream Match calls always invoke a real
        // handler.
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }


      /// <summary>
      /// Сгенерировать событие <see cref="SkipResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result SkipReturn()
      {
        return new SkipResult();
      }

      /// <summary>
      /// Сгенерировать событие <see cref="DoubleClickResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithDoubleClick(Unit doubleClick)
      {
        // The double-click carries Unit, so no data identifies the panel; the consumer must know
        // which panel the stream belongs to.
        return new DoubleClickResult(doubleClick);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="SwapChannelsResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithSwapChannels(SwapModel swapChannels)
      {
        return new SwapChannelsResult(swapChannels);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="RemoveResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithRemove(Id<ICoreChannelConfigModel> remove)
      {
        return new RemoveResult(remove);
      }

      /// <summary>Сгенерировать событие <see cref="ShowVideoArchiveResult"/></summary>
      /// <returns></returns>
      public static Result ReturnWithShowVideoArchive(ChanIdValueRecord<Guid> showVideoArchive)
      {
        return new ShowVideoArchiveResult(showVideoArchive);
      }



      /// <summary>
      ///   Обозначает пропущенное событие
      /// </summary>
      /// <remarks>Игнорируется в последующем обработчике</remarks>
      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> doubleClick, Func<SwapModel, T> swapChannels, Func<Id<ICoreChannelConfigModel>, T> remove, Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
        {
          // Returns default(T); with a reference T that is null.
          return default(T);
        }
      }

      /// <summary>
      /// Событие при двойном нажатии
      /// </summary>
      /// <remarks>Переход в окно панели</remarks>
      public class DoubleClickResult : Result
      {
        private readonly Unit _doubleClick;
        public DoubleClickResult(Unit doubleClick)
        {
          _doubleClick = doubleClick;
        }

        public override T Match<T>(Func<Unit, T> doubleClick, Func<SwapModel, T> swapChannels, Func<Id<ICoreChannelConfigModel>, T> remove, Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
        {
          // Calls the first handler with Unit.Default-equivalent payload; the value carries no
          // information.
          return doubleClick.Invoke(_doubleClick);
        }
      }

      /// <summary>
      ///   Свап панелей
      /// </summary>
      public class SwapChannelsResult : Result
      {
        private readonly SwapModel _swapChannels;
        public SwapChannelsResult(SwapModel swapChannels)
        {
          _swapChannels = swapChannels;
        }

        public override T Match<T>(Func<Unit, T> doubleClick, Func<SwapModel, T> swapChannels, Func<Id<ICoreChannelConfigModel>, T> remove, Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
        {
          // Routes to the second handler, not the first as in the layout result types.
          return swapChannels.Invoke(_swapChannels);
        }
      }

      /// <summary>
      ///   Событие при удалении панели
      /// </summary>
      public class RemoveResult : Result
      {
        private readonly Id<ICoreChannelConfigModel> _remove;
        public RemoveResult(Id<ICoreChannelConfigModel> remove)
        {
          _remove = remove;
        }

        public override T Match<T>(Func<Unit, T> doubleClick, Func<SwapModel, T> swapChannels, Func<Id<ICoreChannelConfigModel>, T> remove, Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
        {
          return remove.Invoke(_remove);
        }
      }


      /// <summary>
      ///  Показать даалог видеоархива
      /// </summary>
      public class ShowVideoArchiveResult : Result
      {
        private readonly ChanIdValueRecord<Guid> _showVideoArchive;
        public ShowVideoArchiveResult(ChanIdValueRecord<Guid> showVideoArchive)
        {
          _showVideoArchive = showVideoArchive;
        }

        public override T Match<T>(Func<Unit, T> doubleClick, Func<SwapModel, T> swapChannels, Func<Id<ICoreChannelConfigModel>, T> remove, Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
        {
          // Invoked through the last parameter, unlike the layout types where this handler is
          // second.
          return showVideoArchive.Invoke(_showVideoArchive);
        }
      }
    }
  }
}
