/*
 * Describes a prompt box and raises it. Building a ShowBoxEventArgs sends the object on the shared
 * Messenger under "Prompt". Whoever registered an Action for that key with a matching parameter
 * type shows the PromptModel and reports the user's choice through CallbackAction. PromptModel
 * raises change notifications, so its texts can be bound and updated while the box is shown.
 */
using System;
using SyreBex.Common.Mvvm;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 提示框内容
    /// </summary>
    public class PromptModel : BindableBase
    {
        public PromptModel()
        {
        }

        public PromptModel(string caption, string text, string btnOkContent, string btnCancelContent)
        {
            // Assigns the fields directly, so construction raises no PropertyChanged.
            this.caption = caption;
            this.text = text;
            this.btnOkContent = btnOkContent;
            this.btnCancelContent = btnCancelContent;
        }

        private string caption;
        public string Caption { get { return caption; } set { SetProperty(ref caption, value); } }

        private string text;
        public string Text { get { return text; } set { SetProperty(ref text, value); } }

        private string btnOkContent;
        public string BtnOkContent { get { return btnOkContent; } set { SetProperty(ref btnOkContent, value); } }

        private string btnCancelContent;
        public string BtnCancelContent { get { return btnCancelContent; } set { SetProperty(ref btnCancelContent, value); } }
    }

    /// <summary>
    /// 弹出提示框。构造即通过 Messenger 的 "Prompt" 消息交给视图，视图以用户的选择调用 CallbackAction
    /// </summary>
    public class ShowBoxEventArgs : EventArgs
    {
        public ShowBoxEventArgs(PromptModel promptModel, Action<bool> callbackAction)
        {
            PromptModel = promptModel;
            CallbackAction = callbackAction;
            // Notifies only after both properties are set, because handlers run synchronously
            // inside this constructor and read them. With no "Prompt" subscriber, nothing shows
            // the box and the callback never runs.
            Messenger.Instance().Notify("Prompt", this);
        }

        public PromptModel PromptModel { get; private set; }

        public Action<bool> CallbackAction { get; private set; }
    }
}
