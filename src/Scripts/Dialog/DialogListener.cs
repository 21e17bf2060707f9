/*
 * Holds the callbacks for one dialog's buttons. Each of the three setters stores its action and
 * returns the same listener, so calls can be chained. No setter fills onDismissed, which can only
 * be set through its public field.
 */
using System;

namespace QuaroNor.UI
{
    public class DialogListener
    {
        public Action button1Action;
        public Action button2Action;
        public Action button3Action;
        public Action onDismissed;

        public DialogListener setOnButton1Click(Action action)
        {
            button1Action = action;
            return this;
        }

        public DialogListener setOnButton2Click(Action action)
        {
            button2Action = action;
            return this;
        }

        public DialogListener setOnButton3Click(Action action)
        {
            button3Action = action;
            return this;
        }
    }
}
