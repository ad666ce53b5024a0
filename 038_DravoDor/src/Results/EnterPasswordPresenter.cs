using System;
using System.Reactive;
using System.Reactive.Linq;

namespace DravoDor.Results
{
  /// <summary>
  ///   Результат при взаимодействии с <see cref="Operator.Ui.EnterPassword.EnterPasswordPresenter"/>
  /// </summary>
  public class EnterPasswordPresenter
  {
    /// <summary>
    /// Two outcomes of password entry, both carrying Unit; since success and close share the type
    /// Func&lt;Unit, T&gt;, argument order alone decides which handler runs.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      /// Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="success"></param>
      /// <param name="close"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<Unit, T> success, Func<Unit, T> close);


      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Drops skipped results so only success and close reach subscribers.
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
      /// Сгенерировать событие <see cref="SuccessResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithSuccess(Unit success)
      {
        return new SuccessResult(success);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="CloseResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithClose(Unit close)
      {
        return new CloseResult(close);
      }



      /// <summary>
      ///   Обозначает пропущенное событие
      /// </summary>
      /// <remarks>Игнорируется в последующем обработчике</remarks>
      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> success, Func<Unit, T> close)
        {
          // No handler is called; default(T) is returned.
          return default(T);
        }
      }


      /// <summary>
      /// Событие при успешном вводе пароля
      /// </summary>
      /// <remarks>Открывает окно авторизации</remarks>
      public class SuccessResult : Result
      {
        private readonly Unit _success;
        public SuccessResult(Unit success)
        {
          _success = success;
        }

        public override T Match<T>(Func<Unit, T> success, Func<Unit, T> close)
        {
          // Calls the first handler; reordering arguments at a call site would silently treat
          // success as close.
          return success.Invoke(_success);
        }
      }

      /// <summary>
      /// Перевыбираем юзера
      /// </summary>
      public class CloseResult : Result
      {
        private readonly Unit _close;
        public CloseResult(Unit close)
        {
          _close = close;
        }

        public override T Match<T>(Func<Unit, T> success, Func<Unit, T> close)
        {
          // Calls the second handler with the stored Unit.
          return close.Invoke(_close);
        }
      }

    }
  }
}
