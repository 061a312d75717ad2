/*
 * Holds one topology definition: an ordered, editable list of DisplayPathInfo entries plus a key,
 * a name, a Topology value, an operation mode, a Generator string array and nine boolean flags.
 * The IList members forward directly to the private pathinfos list, and CalculateTopologyId
 * derives the Topology value from those entries. Clone and CopyFrom both give the receiving item
 * cloned path entries rather than shared ones. WriteXml and ReadXml store every field as a child
 * element in one fixed order, so the two methods must keep the same sequence. Dispose empties and
 * drops the path list, after which the members that forward to it cannot be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// DisplayItem Class
    /// １つのTopology定義を格納する
    /// </summary>
    [Serializable]
    public class DisplayItem : IList<DisplayPathInfo>, ICloneable, System.Xml.Serialization.IXmlSerializable, IDisposable
    {
        #region field

        /// <summary>
        /// Child element names used by WriteXml and ReadXml; changing any of these strings stops
        /// previously saved XML from being read back into the matching field. Key, Name and
        /// OperationMode have no constant here and are written as literals instead.
        /// </summary>
        private const string xmlTagTopologyId = "TopologyId";
        private const string xmlTagIsSourceResolution = "IsSourceResolution";
        private const string xmlTagIsTargetMonitor = "IsTargetMonitor";
        private const string xmlTagIsShown = "IsShown";
        private const string xmlTagIsSelectable = "IsSelectable";
        private const string xmlTagIsSelected = "IsSelected";
        private const string xmlTagIsLargeDesktop = "IsLargeDesktop";
        private const string xmlTagIsUseNativeMethod = "IsUseNativeMethod";
        private const string xmlTagIsSticky = "IsSticky";
        private const string xmlTagIsFavorite = "IsFavorite";
        private const string xmlTagGenerator = "Generator";
        private const string xmlTagPathInfos = "PathInfos";

        /// <summary>
        /// Backing list for the whole IList implementation. Clone, CopyFrom, SetAll and ReadXml
        /// replace it rather than clear it, and Dispose sets it to null.
        /// </summary>
        private List<DisplayPathInfo> pathinfos;
        /// <summary>
        /// Read and written through the private key property and the public Key property; only the
        /// public getter turns null into an empty string.
        /// </summary>
        private string m_Key;
        private string m_Name;
        /// <summary>
        /// Not recomputed when the path list changes; it holds whatever CalculateTopologyId, a
        /// direct assignment or ReadXml last stored.
        /// </summary>
        private Topology m_TopologyId;
        private OperationModeFlag m_OperationMode;
        /// <summary>
        /// Array reference that Clone, CopyFrom and the Generator property pass between items
        /// without copying; it starts as null.
        /// </summary>
        private string[] m_Generator;
        private bool m_IsSourceResolution;
        private bool m_IsTargetMonitor;
        /// <summary>
        /// The only flag that starts as true.
        /// </summary>
        private bool m_IsShown;
        private bool m_IsSelectable;
        private bool m_IsSelected;
        private bool m_IsLargeDesktop;
        private bool m_IsUseNativeMethod;
        private bool m_IsSticky;
        private bool m_IsFavorite;

        #endregion


        #region ICloneable メンバ
        /// <summary>
        /// Returns the strongly typed Clone below, so the ICloneable route and a direct call give
        /// the same kind of copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion


        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DisplayItem()
        {
            // Defaults for a new item: an empty list, empty key and name, no Generator array,
            // IsShown true with every other flag false, Topology.Unknown and
            // OperationModeFlag.All. ReadXml on a self-closing element leaves these values in
            // place.
            this.pathinfos = new List<DisplayPathInfo>();
            this.m_Key = string.Empty;
            this.m_Name = string.Empty;
            this.m_Generator = null;
            this.m_IsSourceResolution = false;
            this.m_IsTargetMonitor = false;
            this.m_IsShown = true;
            this.m_IsSelectable = false;
            this.m_IsSelected = false;
            this.m_IsLargeDesktop = false;
            this.m_IsUseNativeMethod = false;
            this.m_IsSticky = false;
            this.m_IsFavorite = false;
            this.m_TopologyId = Topology.Unknown;
            this.m_OperationMode = OperationModeFlag.All;
        }

        #endregion


        #region method

        /// <summary>
        /// 各配列及び、参照変数を再初期化します。
        /// </summary>
        public DisplayItem Clone()
        {
            // MemberwiseClone copies every field, including the pathinfos and Generator
            // references. The steps below then give the copy its own key and name strings, with
            // null turned into an empty string, and its own list; the Generator array stays shared
            // with this item.
            DisplayItem _local1 = (DisplayItem)base.MemberwiseClone();
            string _arg_local1 = (this.key != null) ? string.Copy(this.key) : "";
            if (_arg_local1 != null)
            {
                _local1.key = string.Copy(_arg_local1);
            }
            string _arg_local2 = (this.name != null) ? string.Copy(this.name) : "";
            if (_arg_local2 != null)
            {
                _local1.name = string.Copy(_arg_local2);
            }


            // A fresh list is created even when this item's list is null after Dispose, so the
            // clone ends up with a usable, possibly empty, list.
            _local1.pathinfos = new List<DisplayPathInfo>();

            List<DisplayPathInfo> _pathinfos_local = this.pathinfos;
            if (_pathinfos_local != null)
            {

                foreach (DisplayPathInfo _displaypathinfo_local in _pathinfos_local)
                {
                    // Each entry is cloned through DisplayPathInfo.Clone, so editing a path in the
                    // copy does not change the original's entries.
                    _local1.pathinfos.Add(_displaypathinfo_local.Clone());
                }
            }
            return _local1;

        }

        /// <summary>
        /// Overwrites this item with the state of item, which must be non-null. Strings are copied
        /// with null turned into an empty string, and the Generator array reference is assigned so
        /// that both items share it. The path list is replaced by a new list of cloned entries, so
        /// a list passed earlier to SetAll is left unchanged. Unlike Clone, the source list is read
        /// through item's enumerator, so a source whose list was dropped by Dispose throws
        /// NullReferenceException.
        /// </summary>
        public void CopyFrom(DisplayItem item)
        {
            this.key = String.Copy((item.key != null) ? string.Copy(item.key) : "");
            this.name = string.Copy((item.name != null) ? string.Copy(item.name) : "");
            this.IsSourceResolution = item.IsSourceResolution;
            this.IsTargetMonitor = item.IsTargetMonitor;
            this.TopologyId = item.TopologyId;
            this.IsShown = item.IsShown;
            this.IsSelectable = item.IsSelectable;
            this.IsSelected = item.IsSelected;
            this.IsLargeDesktop = item.IsLargeDesktop;
            this.IsUseNativeMethod = item.IsUseNativeMethod;
            this.IsSticky = item.IsSticky;
            this.IsFavorite = item.IsFavorite;
            this.Generator = item.Generator;

            this.pathinfos = new List<DisplayPathInfo>();

            foreach (DisplayPathInfo displayPathInfo in item)
            {
                pathinfos.Add(displayPathInfo.Clone());
            }
            this.OperationMode = item.OperationMode;
        }

        /// <summary>
        /// 各配列及び、参照変数の初期化処理。
        /// 後片付けに呼び出されます。
        /// </summary>
        private void ClearReference()
        {
            // Drops the strings, Generator and path list. After this, Count, the indexer,
            // enumeration and the other list members throw NullReferenceException, while Clone
            // still works because it checks for a null list.
            this.key = null;
            this.name = null;
            this.Generator = null;
            if (this.pathinfos != null)
            {
                // The list is cleared before the reference is dropped, so any other holder of the
                // same list, such as a caller that passed it to SetAll, also sees it empty.
                this.pathinfos.Clear();
                IDisposable _resourceobj_local_idisposable = this.pathinfos as IDisposable;
                if (_resourceobj_local_idisposable != null)
                {
                    _resourceobj_local_idisposable.Dispose();
                }
                this.pathinfos = null;
            }
        }

        /// <summary>
        /// Sets item.TopologyId from its path entries, changing item in place; item must be
        /// non-null. Rules in order: no entries gives Single. One entry gives Single when its
        /// OutputConnector is INTERNAL or LVDS, and Single_External otherwise. Two or more entries
        /// give Extend when the highest SourceID is above zero, and Clone when every SourceID is
        /// zero. For example, SourceIDs 0 and 1 give Extend, while 0 and 0 give Clone.
        /// </summary>
        public static void CalculateTopologyId(ref DisplayItem item)
        {
            uint srcmdidx1 = 0u;
            // The largest SourceID is found first, for the multi-entry case; an entry holding
            // DisplayPathInfo.InvalidSourceID also counts as above zero.
            foreach (DisplayPathInfo pathinfo in item)
            {
                if (pathinfo.SourceID > srcmdidx1)
                {
                    srcmdidx1 = pathinfo.SourceID;
                }
            }
            if (item.Count < 1)
            {
                item.TopologyId = Topology.Single;
                return;
            }
            // Reached only with exactly one entry, since zero entries returned above. It reads the
            // raw OutputConnector rather than GetOutputConnector, so an alias set on the entry
            // does not affect the result.
            if (item.Count <= 1)
            {
                OutputTechnology ctl1 = item[0].OutputConnector;
                item.TopologyId = ((ctl1 == OutputTechnology.INTERNAL) || (ctl1 == OutputTechnology.LVDS)) ? Topology.Single : Topology.Single_External;
                return;
            }
            item.TopologyId = (srcmdidx1 > 0u) ? Topology.Extend : Topology.Clone;
        }

        #endregion


        #region IList<DisplayPathInfo>

        /// <summary>
        /// 指定したインデックスの要素を取得または設定します。
        /// </summary>
        /// <param name="index">指定したインデックス。</param>
        /// <returns>指定したインデックスの要素。</returns>
        public virtual DisplayPathInfo this[int index]
        {
            // The index must lie in 0 to Count-1; otherwise List<T> throws
            // ArgumentOutOfRangeException for both get and set.
            get
            {
                return pathinfos[index];
            }
            set
            {
                pathinfos[index] = value;
            }
        }
        /// <summary>
        /// 指定する数値の要素を リストから取得します
        /// </summary>
        /// <param name="index">指定したインデックス。</param>
        /// <returns>指定したインデックスの要素。</returns>
        public DisplayPathInfo GetAt(int index)
        {
            // Same lookup and range rule as the indexer getter.
            return pathinfos[index];
        }

        /// <summary>
        /// 指定する数値の位置に在る構成展開情報で、指定した情報を置き換えます
        /// </summary>
        /// <param name="index">指定したインデックス。</param>
        /// <param name="path">指定したインデックスに入れる要素。</param>
        public void SetAt(int index, DisplayPathInfo path)
        {
            // Same replacement and range rule as the indexer setter; the entry is stored as given,
            // not cloned.
            pathinfos[index] = path;
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later changes through either
        /// reference are seen by both. Passing null leaves every list member throwing until
        /// CopyFrom, ReadXml or another SetAll supplies a list.
        /// </summary>
        public void SetAll(List<DisplayPathInfo> paths)
        {
            this.pathinfos = paths;
        }

        /// <summary>
        /// 指定した位置を除去します
        /// </summary>
        /// <param name="index"></param>
        public virtual void RemoveAt(int index)
        {
            // Shifts later entries down by one, so any index held for them afterwards points one
            // place too far.
            pathinfos.RemoveAt(index);
        }


        /// <summary>
        /// 特定の要素を検索しインデックスを取得します
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual int IndexOf(DisplayPathInfo path)
        {
            // Matching uses DisplayPathInfo.Equals, which that class does not override, so only
            // the same instance is found, never an equal clone.
            return pathinfos.IndexOf(path);
        }


        /// <summary>
        /// 追加する先となる指定したインデックスを指定して、要素を IList の中に挿入します。
        /// </summary>
        /// <param name="index">項目を挿入する位置を示す、0 から始まる IList 番号。 </param>
        /// <param name="path">IList に挿入するオブジェクト。</param>
        public virtual void Insert(int index, DisplayPathInfo path)
        {
            // index may equal Count to append at the end; larger or negative values throw
            // ArgumentOutOfRangeException.
            pathinfos.Insert(index, path);
        }


        /// <summary>
        /// 指定したパスを追加します
        /// </summary>
        /// <param name="path"></param>
        public virtual void Add(DisplayPathInfo path)
        {
            // The entry is stored as given, not cloned, so later edits by the caller show up in
            // this item.
            pathinfos.Add(path);
        }

        /// <summary>
        /// 指定した２項目を交換する
        /// </summary>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        public virtual void Swap(int index1, int index2)
        {
            // Both indices are read before either write, so an out-of-range index throws before
            // the list changes; equal indices leave the list as it was.
            DisplayPathInfo tmpPath = pathinfos[index2];
            pathinfos[index2] = pathinfos[index1];
            pathinfos[index1] = tmpPath;
        }


        /// <summary>
        /// 指定したパスをリストから取り除きます
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual bool Remove(DisplayPathInfo path)
        {
            // Removes only the first matching instance and returns false when there is none.
            return pathinfos.Remove(path);
        }


        /// <summary>
        /// リストに格納している要素の数を取得
        /// </summary>
        public virtual int Count
        {
            // Zero for a new item; CalculateTopologyId branches on this value.
            get { return pathinfos.Count; }
        }


        /// <summary>
        /// リストを空にします
        /// </summary>
        public virtual void Clear()
        {
            // Empties the list but leaves TopologyId unchanged; a following CalculateTopologyId
            // call would set it to Single.
            pathinfos.Clear();
        }


        /// <summary>
        /// 読み取り専用かどうかを返す
        /// </summary>
        public virtual bool IsReadOnly
        {
            // Always false; every mutating member edits the list directly.
            get { return false; }
        }


        /// <summary>
        /// 指定した項目が IList 内に格納されているかどうかを確認します。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual bool Contains(DisplayPathInfo path)
        {
            return pathinfos.Contains(path);
        }


        /// <summary>
        /// 前置條件：array は NULLでない。
        /// 後置條件：要素は array の指定された配列インデックスにコピーされる。
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="arrIndex"></param>
        public virtual void CopyTo(DisplayPathInfo[] arr, int arrIndex)
        {
            // arr must have room for Count entries starting at arrIndex, or List<T>.CopyTo throws.
            // It copies entry references, not clones.
            pathinfos.CopyTo(arr, arrIndex);
        }


        /// <summary>
        /// 指定したコンパレィタで リスト内の要素を並べ替えます
        /// </summary>
        /// <param name="comparer"></param>
        public virtual void Sort(IComparer<DisplayPathInfo> comparer)
        {
            // Reorders in place; List<T>.Sort is not stable, so entries the comparer treats as
            // equal may change places.
            pathinfos.Sort(comparer);
        }


        /// <summary>
        /// リスト内の要素を並べ替えます
        /// </summary>
        public virtual void Sort()
        {
            // Uses the default comparer for DisplayPathInfo instead of a supplied order.
            pathinfos.Sort();
        }

        #endregion


        #region Property Key

        /// <summary>
        /// Key
        /// </summary>
        private string key
        {
            // Raw accessors over m_Key used inside this class; unlike the public Key, they pass
            // null through unchanged.
            get
            {
                return this.m_Key;
            }
            set
            {
                this.m_Key = value;
            }
        }

        #endregion



        #region Property Name

        /// <summary>
        /// Name
        /// </summary>
        private string name
        {
            // Raw accessors over m_Name used inside this class; unlike the public Name, they pass
            // null through unchanged.
            get
            {
                return this.m_Name;
            }
            set
            {
                this.m_Name = value;
            }
        }

        #endregion



        #region Property TopologyId

        /// <summary>
        /// 構成展開ID
        /// </summary>
        public Topology TopologyId
        {
            // Call CalculateTopologyId after editing the list if this value must match the
            // entries.
            get
            {
                return this.m_TopologyId;
            }
            set
            {
                this.m_TopologyId = value;
            }
        }

        #endregion

         
        #region Property OperationMode

        /// <summary>
        /// 利用用途
        /// </summary>
        public OperationModeFlag OperationMode
        {
            get
            {
                return this.m_OperationMode;
            }
            set
            {
                this.m_OperationMode = value;
            }
        }

        #endregion

        #region Property Key

        /// <summary>
        /// Key
        /// </summary>
        public string Key
        {
            get
            {
                // Returns a copy, or an empty string when no key is stored, so callers never
                // receive null here.
                return (this.m_Key != null) ? string.Copy(this.m_Key) : "";
            }
            set
            {
                // A null value is ignored and the previous key is kept; for example, setting Key
                // to null on an item whose key is "A" leaves "A".
                if (value != null)
                {
                    this.m_Key = string.Copy(value);
                }
            }
        }

        #endregion

        #region Property Name

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                // Returns a copy, or an empty string when no name is stored.
                return (this.m_Name != null) ? string.Copy(this.m_Name) : "";
            }
            set
            {
                // A null value is ignored and the previous name is kept, as with Key.
                if (value != null)
                {
                    this.m_Name = string.Copy(value);
                }
            }
        }

        #endregion


        #region Property Generator

        /// <summary>
        /// Generator
        /// </summary>
        public string[] Generator
        {
            get
            {
                // Returns and stores the array reference itself, so changing an element through
                // one item also changes it for any clone or CopyFrom target that shares the array.
                return this.m_Generator;
            }
            set
            {
                this.m_Generator = value;
            }
        }

        #endregion


        #region Property IsSourceResolution

        /// <summary>
        /// PCの解像度をそのまま利用するか？
        /// </summary>
        public bool IsSourceResolution
        {
            get
            {
                return this.m_IsSourceResolution;
            }
            set
            {
                this.m_IsSourceResolution = value;
            }
        }

        #endregion

        #region Property IsTargetMonitor

        /// <summary>
        /// モニタの解像度やリフレッシュレートなどを使用するか
        /// </summary>
        public bool IsTargetMonitor
        {
            get
            {
                return this.m_IsTargetMonitor;
            }
            set
            {
                this.m_IsTargetMonitor = value;
            }
        }

        #endregion

        #region Property IsShown

        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool IsShown
        {
            get
            {
                return this.m_IsShown;
            }
            set
            {
                this.m_IsShown = value;
            }
        }

        #endregion

        #region Property IsSelectable

        /// <summary>
        /// 選択可かどうか
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                return this.m_IsSelectable;
            }
            set
            {
                this.m_IsSelectable = value;
            }
        }

        #endregion

        #region Property IsSelected

        /// <summary>
        /// 選択状態かどうか
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.m_IsSelected;
            }
            set
            {
                this.m_IsSelected = value;
            }
        }

        #endregion

        #region Property IsLargeDesktop

        /// <summary>
        /// ラージデスクトップの情報かどうか
        /// </summary>
        public bool IsLargeDesktop
        {
            get
            {
                return this.m_IsLargeDesktop;
            }
            set
            {
                this.m_IsLargeDesktop = value;
            }
        }

        #endregion

        #region Property IsUseNativeMethod

        /// <summary>
        /// SetDisplayConfigを使用するかどうか
        /// </summary>
        public bool IsUseNativeMethod
        {
            get
            {
                return this.m_IsUseNativeMethod;
            }
            set
            {
                this.m_IsUseNativeMethod = value;
            }
        }

        #endregion

        #region Property IsSticky

        /// <summary>
        /// スティッキータブ
        /// </summary>
        public bool IsSticky
        {
            get
            {
                return this.m_IsSticky;
            }
            set
            {
                this.m_IsSticky = value;
            }
        }

        #endregion

        #region Property IsFavorite

        /// <summary>
        /// お気に入り
        /// </summary>
        public bool IsFavorite
        {
            get
            {
                return this.m_IsFavorite;
            }
            set
            {
                this.m_IsFavorite = value;
            }
        }

        #endregion


        #region Property TopologyName

        /// <summary>
        /// トポロジ名
        /// </summary>
        public string TopologyName
        {
            get
            {
                // The text comes from OutputType.GetTopologyString for the current TopologyId, so
                // it reflects the last calculation or assignment, not the current list.
                Topology _topology_local = this.m_TopologyId;
                string _local1 = OutputType.GetTopologyString(_topology_local);
                return _local1;
            }
        }

        #endregion


        #region IEnumerable<DisplayPathInfo> メンバ

        /// <summary>
        /// パス情報の列挙子を返します
        /// </summary>
        public virtual IEnumerator<DisplayPathInfo> GetEnumerator()
        {
            // Enumerates the live list, so adding or removing entries during a foreach makes
            // List<T> throw InvalidOperationException.
            return pathinfos.GetEnumerator();
        }

        #endregion

        #region IEnumerable メンバ

        /// <summary>
        /// Public virtual route to the non-generic enumerator; the explicit IEnumerable member
        /// below calls it, so an override here also changes non-generic enumeration.
        /// </summary>
        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.IEnumerable_GetEnumerator();
        }

        #endregion

        /// <summary>
        /// IList に格納されている要素を新しい配列にコピーします。
        /// </summary>
        /// <returns>IList の要素のコピーを含む配列。</returns>
        public DisplayPathInfo[] ToArray()
        {
            // A new array that holds the same entry references, not clones.
            return pathinfos.ToArray();
        }

        #region IXMLSerializable メンバ
        /// <summary>
        /// XMLデータに変換する（シリアライズ）
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            // Writes only the child elements; as IXmlSerializable expects, the caller writes the
            // element around them. One XmlSerializer is built for each value type on each call and
            // reused for every field of that type. The element order here is the order ReadXml
            // reads in, so adding, removing or moving a field means changing both methods
            // together.
            System.Xml.Serialization.XmlSerializer tmp1_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(System.String));
            System.Xml.Serialization.XmlSerializer tmp2_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(System.Boolean));
            System.Xml.Serialization.XmlSerializer tmp3_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(Topology));
            System.Xml.Serialization.XmlSerializer tmp4_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(OperationModeFlag));
            System.Xml.Serialization.XmlSerializer tmp5_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(string[]));
            System.Xml.Serialization.XmlSerializer tmp6_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(List<DisplayPathInfo>));

            // TopologyId is written first, matching the first read in ReadXml.
            ValueSerializeTool<Topology>.Serialize(writer, xmlTagTopologyId, this.m_TopologyId, tmp3_serializer_local);
            //  xml 要素名 = プロパティ名 なので
            //  プロパティ名を列挙しているこの処理は xml タグを直接指定しています！
            //  プロパティ名を書き換えた場合、互換性がなくなるので注意すること！
            ValueSerializeTool<string>.Serialize(writer, "Key", this.Key, tmp1_serializer_local);
            // Key and Name are written through the public getters, so a null key or name is
            // written as an empty string.
            ValueSerializeTool<string>.Serialize(writer, "Name", this.Name, tmp1_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsSourceResolution, this.m_IsSourceResolution, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsTargetMonitor, this.m_IsTargetMonitor, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsShown, this.m_IsShown, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsSelectable, this.m_IsSelectable, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsSelected, this.m_IsSelected, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsLargeDesktop, this.m_IsLargeDesktop, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsUseNativeMethod, this.m_IsUseNativeMethod, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsSticky, this.m_IsSticky, tmp2_serializer_local);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsFavorite, this.m_IsFavorite, tmp2_serializer_local);
            ValueSerializeTool<OperationModeFlag>.Serialize(writer, "OperationMode", this.m_OperationMode, tmp4_serializer_local);
            // Generator is written from the raw field and may be null.
            ValueSerializeTool<string[]>.Serialize(writer, xmlTagGenerator, this.m_Generator, tmp5_serializer_local);
            ValueSerializeTool<List<DisplayPathInfo>>.Serialize(writer, xmlTagPathInfos, this.pathinfos, tmp6_serializer_local);
        }

        /// <summary>
        /// XMLデータから復元する（デシリアライズ）
        /// </summary>
        /// <param name="reader">XmlReader</param>
        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            // A self-closing element holds no children, so nothing is read and every field keeps
            // its current value. Otherwise Read moves past the start tag onto the first child, and
            // reaching the end of input there raises XmlException.
            if (reader.IsEmptyElement == false)
            {
                if (reader.Read() == false)
                {
                    throw new System.Xml.XmlException("Error in Deserialization");
                }
                // The same set of serializers as WriteXml, built again on each call.
                System.Xml.Serialization.XmlSerializer tmp1_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(System.String));
                System.Xml.Serialization.XmlSerializer tmp2_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(System.Boolean));
                System.Xml.Serialization.XmlSerializer tmp3_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(Topology));
                System.Xml.Serialization.XmlSerializer tmp4_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(OperationModeFlag));
                System.Xml.Serialization.XmlSerializer tmp5_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(string[]));
                System.Xml.Serialization.XmlSerializer tmp6_serializer_local = new System.Xml.Serialization.XmlSerializer(typeof(List<DisplayPathInfo>));

                this.m_TopologyId = ValueSerializeTool<Topology>.Deserialize(reader, xmlTagTopologyId, tmp3_serializer_local);
                //  xml 要素名 = プロパティ名 なので
                //  プロパティ名を列挙しているこの処理は xml タグを直接指定しています！
                //  プロパティ名を書き換えた場合、互換性がなくなるので注意すること！
                string _local1 = ValueSerializeTool<string>.Deserialize(reader, "Key", tmp1_serializer_local);
                // A null key read from XML keeps the existing key, in the same way as the Key
                // setter.
                if (_local1 != null)
                {
                    this.m_Key = string.Copy(_local1);
                }
                string _local2 = ValueSerializeTool<string>.Deserialize(reader, "Name", tmp1_serializer_local);
                if (_local2 != null)
                {
                    this.m_Name = string.Copy(_local2);
                }
                this.m_IsSourceResolution = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsSourceResolution, tmp2_serializer_local);
                this.m_IsTargetMonitor = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsTargetMonitor, tmp2_serializer_local);
                this.m_IsShown = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsShown, tmp2_serializer_local);
                this.m_IsSelectable = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsSelectable, tmp2_serializer_local);
                this.m_IsSelected = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsSelected, tmp2_serializer_local);
                this.m_IsLargeDesktop = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsLargeDesktop, tmp2_serializer_local);
                this.m_IsUseNativeMethod = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsUseNativeMethod, tmp2_serializer_local);
                this.m_IsSticky = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsSticky, tmp2_serializer_local);
                this.m_IsFavorite = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsFavorite, tmp2_serializer_local);
                // OperationMode is read by its literal element name and must stay between the
                // flags and Generator, as in WriteXml.
                this.m_OperationMode = ValueSerializeTool<OperationModeFlag>.Deserialize(reader, "OperationMode", tmp4_serializer_local);
                this.m_Generator = ValueSerializeTool<string[]>.Deserialize(reader, xmlTagGenerator, tmp5_serializer_local);
                // The path list is replaced by the deserialized list, not merged into the current
                // one.
                this.pathinfos = ValueSerializeTool<List<DisplayPathInfo>>.Deserialize(reader, xmlTagPathInfos, tmp6_serializer_local);
                // Consumes this item's end tag so that the caller's reader stands after the
                // element.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// スキーマを得ます
        /// </summary>
        /// <returns></returns>
        public virtual System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is offered for this type.
            return null;
        }

        #endregion


        //*********************************************************************
        // Dispose
        //*********************************************************************
        #region IDisposable メンバ

        /// <summary>
        /// 要Override
        /// </summary> 
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path clears references; a call with false does nothing here. A
            // second call changes nothing more, because ClearReference checks the list for null.
            if (disposing)
            {
                this.ClearReference();
            }
        }

        /// <summary>
        /// オブジェクトの破棄時の処理
        /// 
        /// using 文に渡して使い捨てるときなどに利用。
        /// </summary>  
        public void Dispose()
        {
            // Clears references, then tells the garbage collector not to run a finalizer for this
            // object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
