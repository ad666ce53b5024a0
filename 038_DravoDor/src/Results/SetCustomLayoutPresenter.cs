using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;

namespace DravoDor.Results
{
  /// <summary>
  ///   Возвращаемый результат при взаимодействии с <see cref="Operator.Ui.SetCustomLayout.SetCustomLayoutPresenter"/>
  /// </summary>
  public class SetCustomLayoutPresenter
  {
    /// <summary>
    /// Outcomes of the custom layout dialog: apply with a LayoutInf or cancel with Unit.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      /// Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="apply"></param>
      /// <param name="cancel"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<LayoutInf, T> apply, Func<Unit, T> cancel);


      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // SkipResult is filtered out so subscribers see only apply or cancel.
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }

      /// <summary>
      /// Сгенерировать событие <see cref="SkipResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result SkipReturn()
      {
        // Emitted by producers when input should produce no dialog outcome.
        return new SkipResult();
      }

      /// <summary>
      /// Сгенерировать событие <see cref="ApplyResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithApply(LayoutInf apply)
      {
        return new ApplyResult(apply);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="CancelResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithCancel(Unit cancel)
      {
        return new CancelResult(cancel);
      }



      /// <summary>
      ///   Обозначает пропущенное событие
      /// </summary>
      /// <remarks>Игнорируется в последующем обработчике</remarks>
      public class SkipResult : Result
      {
        public override T Match<T>(Func<LayoutInf, T> apply, Func<Unit, T> cancel)
        {
          // Returns default(T), calling neither apply nor cancel.
          return default(T);
        }
      }

      /// <summary>
      ///   Нажата кнопка применить 
      /// </summary>
      public class ApplyResult : Result
      {
        private readonly LayoutInf _apply;
        public ApplyResult(LayoutInf apply)
        {
          _apply = apply;
        }

        public override T Match<T>(Func<LayoutInf, T> apply, Func<Unit, T> cancel)
        {
          // Passes the stored LayoutInf to apply; a null passed at construction reaches the
          // handler as null.
          return apply.Invoke(_apply);
        }
      }

      /// <summary>
      ///   Нажата кнопка отмена
      /// </summary>
      public class CancelResult : Result
      {
        private readonly Unit _cancel;
        public CancelResult(Unit cancel)
        {
          _cancel = cancel;
        }

        public override T Match<T>(Func<LayoutInf, T> apply, Func<Unit, T> cancel)
        {
          // Calls cancel with the stored Unit; apply is not invoked.
          return cancel.Invoke(_cancel);
        }
      }
    }
  }
}
