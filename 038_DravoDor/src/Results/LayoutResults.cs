using System;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.PanelVideoChannels.Models;
using UtilsCommon;

namespace DravoDor.Results
{
  /// <summary>
  ///   Возвращаемый результат при взаимодействии с <see cref="DravoDor.PanelVideoChannels.LayoutPanelViewModel"/>
  /// </summary>
  class LayoutResults
  {
    /// <summary>
    /// Same pattern as the layout panel results plus a double-click case; the Match parameter order
    /// is swap, showVideoArchive, doubleClick, remove, and doubleClick and remove share one type,
    /// so swapping those two arguments still compiles but routes to the wrong handler.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      /// Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="swap"></param>
      /// <param name="showVideoArchive"></param>
      /// <param name="doubleClick"></param>
      /// <param name="remove"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> doubleClick, Func<Id<ICoreChannelConfigModel>, T> remove);


      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Merges all sources concurrently and drops SkipResult; ordering across sources follows
        // emission time, and an error in any source terminates the merged stream.
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }


      /// <summary>
      /// Сгенерировать событие <see cref="SkipResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result SkipReturn()
      {
        // Producers return this when an input should yield no outcome, keeping the stream type
        // uniform instead of emitting null.
        return new SkipResult();
      }

      /// <summary>
      /// Сгенерировать событие <see cref="SwapResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithSwap(SwapModel swap)
      {
        return new SwapResult(swap);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="ShowVideoArchiveResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithShowVideoArchive(ChanIdValueRecord<Guid> showVideoArchive)
      {
        return new ShowVideoArchiveResult(showVideoArchive);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="DoubleClickResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithDoubleClick(Id<ICoreChannelConfigModel> doubleClick)
      {
        return new DoubleClickResult(doubleClick);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="RemoveResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithRemove(Id<ICoreChannelConfigModel> remove)
      {
        return new RemoveResult(remove);
      }


      /// <summary>
      ///   Обозначает пропущенное событие
      /// </summary>
      /// <remarks>Игнорируется в последующем обработчике</remarks>
      public class SkipResult : Result
      {
        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> doubleClick, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          // Returns default(T) without calling any handler, so handlers passed as null are never
          // dereferenced for this case.
          return default(T);
        }
      }


      /// <summary>
      ///   Свап панелей
      /// </summary>
      public class SwapResult : Result
      {
        private readonly SwapModel _swap;
        public SwapResult(SwapModel swap)
        {
          _swap = swap;
        }

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> doubleClick, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          return swap.Invoke(_swap);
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

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> doubleClick, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          return showVideoArchive.Invoke(_showVideoArchive);
        }
      }

      /// <summary>
      /// Событие при двойном нажатии
      /// </summary>
      /// <remarks>Переход в окно панели</remarks>
      public class DoubleClickResult : Result
      {
        private readonly Id<ICoreChannelConfigModel> _doubleClick;
        public DoubleClickResult(Id<ICoreChannelConfigModel> doubleClick)
        {
          // Holds the channel id that was double-clicked; the same Id type as RemoveResult,
          // distinguished only by subclass.
          _doubleClick = doubleClick;
        }

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> doubleClick, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          // Passes the id to the third handler; callers must keep doubleClick and remove in their
          // declared positions since the compiler cannot tell them apart.
          return doubleClick.Invoke(_doubleClick);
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

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> doubleClick, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          // Invokes the fourth handler only.
          return remove.Invoke(_remove);
        }
      }
    }
  }
}
