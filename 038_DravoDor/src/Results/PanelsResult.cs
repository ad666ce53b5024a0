using System;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using UtilsCommon;

namespace DravoDor.Results
{
  /// <summary>
  ///   Возвращаемый результат при взаимодействии с <see cref="DravoDor.PanelLayout.PanelsViewModel"/>
  /// </summary>
  public class PanelsResult
  {
    /// <summary>
    /// Outcomes for the panels view; createUiPanel and removeUiPanel share
    /// Func&lt;Id&lt;ICoreChannelConfigModel&gt;, T&gt;, so their first and second positions must
    /// not be swapped.
    /// </summary>
    public abstract class Result
    {
      /// <summary>
      /// Метод для обработки имитации Switch каждого события <see cref="Result"/>
      /// </summary>
      /// <param name="createUiPanel"></param>
      /// <param name="removeUiPanel"></param>
      /// <param name="showDialog"></param>
      /// <param name="highlight"></param>
      /// <returns></returns>
      public abstract T Match<T>(Func<Id<ICoreChannelConfigModel>, T> createUiPanel, Func<Id<ICoreChannelConfigModel>, T> removeUiPanel, Func<ChanIdValueRecord<Guid>, T> showDialog, Func<ChanIdValueRecord<bool>, T> highlight);


      /// <summary>Смерджить поток </summary>
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Merges producers and filters out SkipResult, so downstream code need not handle it.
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
      /// Сгенерировать событие <see cref="CreateUiPanelResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithCreateUiPanel(Id<ICoreChannelConfigModel> createUiPanel)
      {
        // Wraps the channel id of the panel to create; the value is stored as given, without
        // validation.
        return new CreateUiPanelResult(createUiPanel);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="RemoveUiPanelResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithRemoveUiPanel(Id<ICoreChannelConfigModel> removeUiPanel)
      {
        return new RemoveUiPanelResult(removeUiPanel);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="ShowDialogResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithShowDialog(ChanIdValueRecord<Guid> showDialog)
      {
        // The payload is the channel id with the Guid of the module dialog to show.
        return new ShowDialogResult(showDialog);
      }

      /// <summary>
      /// Сгенерировать событие <see cref="HighlightResult"/>
      /// </summary>
      /// <returns></returns>
      public static Result ReturnWithHighlight(ChanIdValueRecord<bool> highlight)
      {
        // Holds a channel id with a bool flag; the meaning of true or false is up to the handler.
        return new HighlightResult(highlight);
      }



      /// <summary>
      ///   Обозначает пропущенное событие
      /// </summary>
      /// <remarks>Игнорируется в последующем обработчике</remarks>
      public class SkipResult : Result
      {
        public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> createUiPanel, Func<Id<ICoreChannelConfigModel>, T> removeUiPanel, Func<ChanIdValueRecord<Guid>, T> showDialog, Func<ChanIdValueRecord<bool>, T> highlight)
        {
          // Returns default(T) and invokes no handler.
          return default(T);
        }
      }

      /// <summary>
      ///   Создание панели на UI
      /// </summary>
      public class CreateUiPanelResult : Result
      {
        private readonly Id<ICoreChannelConfigModel> _createUiPanel;
        public CreateUiPanelResult(Id<ICoreChannelConfigModel> createUiPanel)
        {
          _createUiPanel = createUiPanel;
        }

        public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> createUiPanel, Func<Id<ICoreChannelConfigModel>, T> removeUiPanel, Func<ChanIdValueRecord<Guid>, T> showDialog, Func<ChanIdValueRecord<bool>, T> highlight)
        {
          // Only the first handler is invoked.
          return createUiPanel.Invoke(_createUiPanel);
        }
      }

      /// <summary>
      ///   Удаление панели на UI
      /// </summary>
      public class RemoveUiPanelResult : Result
      {
        private readonly Id<ICoreChannelConfigModel> _removeUiPanel;
        public RemoveUiPanelResult(Id<ICoreChannelConfigModel> removeUiPanel)
        {
          _removeUiPanel = removeUiPanel;
        }

        public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> createUiPanel, Func<Id<ICoreChannelConfigModel>, T> removeUiPanel, Func<ChanIdValueRecord<Guid>, T> showDialog, Func<ChanIdValueRecord<bool>, T> highlight)
        {
          // Only the second handler is invoked, with the same id type as creation.
          return removeUiPanel.Invoke(_removeUiPanel);
        }
      }

      /// <summary>
      ///   Показать попап панели
      /// </summary>
      public class ShowDialogResult : Result
      {
        private readonly ChanIdValueRecord<Guid> _showDialog;
        public ShowDialogResult(ChanIdValueRecord<Guid> showDialog)
        {
          _showDialog = showDialog;
        }

        public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> createUiPanel, Func<Id<ICoreChannelConfigModel>, T> removeUiPanel, Func<ChanIdValueRecord<Guid>, T> showDialog, Func<ChanIdValueRecord<bool>, T> highlight)
        {
          return showDialog.Invoke(_showDialog);
        }
      }

      /// <summary>
      ///   Событие для выделения об открытии видеоархива
      /// </summary>
      public class HighlightResult : Result
      {
        private readonly ChanIdValueRecord<bool> _highlight;
        public HighlightResult(ChanIdValueRecord<bool> highlight)
        {
          _highlight = highlight;
        }

        public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> createUiPanel, Func<Id<ICoreChannelConfigModel>, T> removeUiPanel, Func<ChanIdValueRecord<Guid>, T> showDialog, Func<ChanIdValueRecord<bool>, T> highlight)
        {
          // Passes the stored record to the fourth handler.
          return highlight.Invoke(_highlight);
        }
      }
    }
  }
}
