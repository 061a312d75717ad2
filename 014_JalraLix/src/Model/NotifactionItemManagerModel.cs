/*
 * The notification models the host can show with /notify: the "notify" lines of the page list
 * beside the program (see ItemManagerModel). GetModel creates them by their parameterless
 * constructors and gives the one whose Name or "NameSpace.Name" is the name asked for, else null.
 */
using System;
using System.Collections.Generic;
using Solvimex.Utility.Misc;
using Solvimex.Utility.Notification;

namespace JalraLix.Model
{
    public class NotifactionItemManagerModel
    {
        private readonly string _listPath;

        public NotifactionItemManagerModel()
            : this(ItemManagerModel.DefaultItemListPath)
        {
        }

        public NotifactionItemManagerModel(string listPath)
        {
            _listPath = listPath;
        }

        /// <summary>
        /// 名前で通知モデルを取得する
        /// </summary>
        public INotificationModel GetModel(string name)
        {
            foreach (KeyValuePair<string, string> entry in ItemManagerModel.ReadList(_listPath))
            {
                if (entry.Key != "notify")
                {
                    continue;
                }
                try
                {
                    INotificationModel model = (INotificationModel)Activator.CreateInstance(Type.GetType(entry.Value, true));
                    if (model.Name == name || string.Format("{0}.{1}", model.NameSpace, model.Name) == name)
                    {
                        return model;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Write("Cannot load notification {0}: {1}", entry.Value, e.Message);
                }
            }
            LogHelper.Write("No notification named {0}", name);
            return null;
        }
    }
}
