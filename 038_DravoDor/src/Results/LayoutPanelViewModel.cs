using System;
using System.Reactive;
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
  class LayoutPanelViewModel
  {
    /// <summary>
    /// Closed set of outcomes for the layout panel; each subclass overrides Match and invokes
    /// exactly one handler with its stored payload, so adding a case means adding a Match parameter
    /// and updating every subclass and caller.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      ///   Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="swap"></param>
      /// <param name="showVideoArchive"></param>
      /// <param name="remove"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> remove);

      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Skip results are filtered out here, so subscribers of the merged stream never see
        // SkipResult and never hit its default(T) Match.
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }


      /// <summary>
      /// Сгенерировать событие <see cref="SkipResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result SkipReturn()
      {
        // A new instance is created per call; the filter in Merge uses a type test, not reference
        // equality, so identity does not matter.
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
        /// <summary>
        /// No handler is invoked; returns default(T), which is null for reference types and zero or
        /// false for value types, so a caller matching a skip directly must tolerate that.
        /// </summary>
        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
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

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          // The payload is passed as stored; a null SwapModel given to the constructor reaches the
          // handler unchanged.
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

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          return showVideoArchive.Invoke(_showVideoArchive);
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

        public override T Match<T>(Func<SwapModel, T> swap, Func<ChanIdValueRecord<Guid>, T> showVideoArchive, Func<Id<ICoreChannelConfigModel>, T> remove)
        {
          // Only the remove handler runs; swap and showVideoArchive are not touched and may be
          // null for this case.
          return remove.Invoke(_remove);
        }
      }
    }
  }
}
