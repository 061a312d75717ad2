/*
 * Keeps a typed list of child INI objects and accepts loosely typed content for it. Items of the
 * child type are stored as they are, and strings go to the overridable Add(string) hook, which
 * does nothing here. An enumerable is flattened one level, and anything else reaches that hook as
 * its ToString text. Save fills the shared IniPath through FillPath and then passes the same path
 * to each child in list order. Every change to the list is forwarded to
 * OnElementCollectionChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using RPlusPluginCommon.Implements;

namespace RPlusPlugin.IniHelper
{
    public abstract class IniContainer<T>
    : IniObject
    where T : IniObject
    {

        /// <summary>
        /// An ObservableCollection, so every add, remove or clear raises CollectionChanged, which
        /// the constructor hooks.
        /// </summary>
        ObservableCollection<T> _Elements = new ObservableCollection<T>();

        protected IniContainer()
        {
            // Hooked in the base constructor, which runs before a derived constructor calls Add,
            // so even the first items added reach OnElementCollectionChanged.
            _Elements.CollectionChanged += ElementsChanged;
        }


        /// <summary>
        /// Adds one item without looking inside it: null is dropped, a T is stored, a string goes
        /// to Add(string), and any other value goes there as its ToString text. For example, the
        /// int 5 becomes Add("5").
        /// </summary>
        void AddWithoutEnumeration(object content)
        {
            if (content == null)
            {
                return;
            }

            T typedContent = content as T;
            if (typedContent != null)
            {
                Elements.Add(typedContent);
                return;
            }

            string stringContent = content as string;
            if (stringContent != null)
            {
                Add(stringContent);
                return;
            }

            Add(content.ToString());
        }


        /// <summary>内容を追加する。</summary>
        public virtual void Add(string content)
        {
        }

        /// <summary>内容を追加する。</summary>
        public void Add(object content)
        {
            // Only one level is flattened: each child goes to AddWithoutEnumeration, so a list
            // nested inside a list is not expanded but reaches Add(string) as its ToString text.
            var contentEnum = content as System.Collections.IEnumerable;

            if (contentEnum == null)
            {
                AddWithoutEnumeration(content);
                return;
            }

            foreach (var child in contentEnum)
            {
                AddWithoutEnumeration(child);
            }
        }

        /// <summary>内容を追加する。</summary>
        public void Add(params object[] contents)
        {
            // Each argument goes through Add(object), so an argument that is itself an enumerable
            // is flattened one level.
            foreach (var content in contents)
            {
                Add(content);
            }
        }


        public void RemoveChilds()
        {
            Elements.Clear();
        }

        public void ReplaceChilds(string content)
        {
            // Clearing first raises a Reset notification, and the new items then raise their own
            // Add notifications.
            RemoveChilds();
            Add(content);
        }
        public void ReplaceChilds(object content)
        {
            RemoveChilds();
            Add(content);
        }
        public void ReplaceChilds(params object[] contents)
        {
            RemoveChilds();
            Add(contents);
        }


        protected virtual void FillPath(IniPath path)
        {
        }

        public override void Save(IniPath path)
        {
            // The path is filled before any child saves, so each child reads this container's
            // values, such as a section name, from it.
            FillPath(path);

            foreach (var it in Elements)
            {
                it.Save(path);
            }
        }

        void ElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnElementCollectionChanged(e);
        }

        /// <summary>Elementsの内容が変更された時。</summary>
        protected virtual void OnElementCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }


        protected IList<T> Elements
        {
            get
            {
                return _Elements;
            }
        }


    } // class IniContainer<T>


} // namespace RPlusPlugin.IniHelper
