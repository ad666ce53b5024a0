using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Resources.Defines;

namespace DravoDor.Results
{
  /// <summary>
  ///   Возвращаемый результат при взаимодействии с <see cref="DravoDor.Windows.MainWindow.MainWindowPresenter"/>
  /// </summary>
  public class MainWindowPresenter
  {
    /// <summary>
    /// Main window outcomes; exit and update are both Func&lt;Unit, T&gt; at positions one and
    /// four, so their order must be preserved at call sites.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      /// Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="exit"></param>
      /// <param name="setLocale"></param>
      /// <param name="changeTheme"></param>
      /// <param name="update"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<Unit, T> exit, Func<Locales, T> setLocale, Func<Themes, T> changeTheme, Func<Unit, T> update);

      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Skip results are removed before subscribers, so Match on merged items always hits one of
        // the four handlers.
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
      /// Сгенерировать событие <see cref="ExitResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithExit(Unit exit)
      {
        return new ExitResult(exit);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="SetLocaleResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithSetLocale(Locales setLocale)
      {
        return new SetLocaleResult(setLocale);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="ChangeThemeResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithChangeTheme(Themes changeTheme)
      {
        return new ChangeThemeResult(changeTheme);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="UpdateResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithUpdate(Unit update)
      {
        return new UpdateResult(update);
      }


      /// <summary>
      ///   Обозначает пропущенное событие
      /// </summary>
      /// <remarks>Игнорируется в последующем обработчике</remarks>
      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> exit, Func<Locales, T> setLocale, Func<Themes, T> changeTheme, Func<Unit, T> update)
        {
          // Returns default(T) without invoking exit, setLocale, changeTheme or update.
          return default(T);
        }
      }

      /// <summary>
      /// Выход из программы
      /// </summary>
      public class ExitResult : Result
      {
        private readonly Unit _exit;
        public ExitResult(Unit exit)
        {
          _exit = exit;
        }

        public override T Match<T>(Func<Unit, T> exit, Func<Locales, T> setLocale, Func<Themes, T> changeTheme, Func<Unit, T> update)
        {
          // Runs only the first handler.
          return exit.Invoke(_exit);
        }
      }


      /// <summary>
      /// Изменение языка
      /// </summary>
      public class SetLocaleResult : Result
      {
        private readonly Locales _setLocale;
        public SetLocaleResult(Locales setLocale)
        {
          _setLocale = setLocale;
        }

        public override T Match<T>(Func<Unit, T> exit, Func<Locales, T> setLocale, Func<Themes, T> changeTheme, Func<Unit, T> update)
        {
          // Passes the stored Locales value unchanged, including any value not among named
          // members.
          return setLocale.Invoke(_setLocale);
        }
      }

      /// <summary>
      /// Смена тему
      /// </summary>
      public class ChangeThemeResult : Result
      {
        private readonly Themes _changeTheme;
        public ChangeThemeResult(Themes changeTheme)
        {
          _changeTheme = changeTheme;
        }

        public override T Match<T>(Func<Unit, T> exit, Func<Locales, T> setLocale, Func<Themes, T> changeTheme, Func<Unit, T> update)
        {
          return changeTheme.Invoke(_changeTheme);
        }
      }

      /// <summary>
      /// Приложение было обновлено и необходим перезапуск
      /// </summary>
      public class UpdateResult : Result
      {
        private readonly Unit _update;
        public UpdateResult(Unit update)
        {
          _update = update;
        }

        public override T Match<T>(Func<Unit, T> exit, Func<Locales, T> setLocale, Func<Themes, T> changeTheme, Func<Unit, T> update)
        {
          // Runs only the fourth handler, not the first, despite the same delegate type.
          return update.Invoke(_update);
        }
      }
    }
  }
}
