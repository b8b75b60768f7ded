/**
 *
 * JavaScriptのような記法の拡張メソッド
 * 利用例
 * string formattedStr = "{0}, {1}!".Formats(foo, bar);　// String.Format と同じ
 *
 * 主にarrayだけど、コレクション丸ごとでも使える系の拡張メソッド
 * for文回したくない系
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;


namespace ExtensionMethods {
  /// <summary>
  /// Static holder for the extension methods; its only shared state is the lock field below, which
  /// only debugLogging uses.
  /// </summary>
  public static class MyExtensions {
    /// <summary>
    /// Guards the directory check and file append in debugLogging so that concurrent calls within
    /// this process write their lines one at a time.
    /// </summary>
    private static object __loggingLock = new object();

    /// <summary>
    /// 引数と等しい要素がリストに含まれるかどうか調べる
    /// a.anyOf(new string[]{ "Hello", "World" });
    /// </summary>
    public static bool
    anyOf<T>(this T x, params T[] list) {
      // Array.Exists scans list in order and stops at the first element whose Equals returns true.
      // An empty params call such as a.anyOf() returns false.
      return Array.Exists(list, (T n) => {
        return n.Equals(x);
      });
    }
    /// <summary>
    /// 値の検査
    /// </summary>
    public static bool
    isInside<T>(this T ii, T min, T max) {
      // The comparisons are bound at run time through dynamic, and both bounds are inclusive. For
      // example, 5.isInside(0, 5) is true.
      return (dynamic)ii >= (dynamic)min && (dynamic)ii <= (dynamic)max;
    }
    /// <summary>
    /// 負数にしない
    /// </summary>
    public static bool
    isInsideCollection(this int ii, ICollection collection) {
      // Checks that the value is a valid index. With Count 3 the range is 0..2; with an empty
      // collection it is 0..-1, so every index fails.
      return ii.isInside(0, collection.Count - 1);
    }

    public static int
    intersectLength(int A, int B, int X, int Y) {
      // Computes the overlap of intervals [A,B] and [X,Y]. For example, A=0, B=10, X=5, Y=20 gives
      // 10 - 5 = 5. Disjoint intervals give a negative value, which is clamped to 0.
      int Z = Math.Min(B, Y) - Math.Max(A, X);
      return Z < 0 ? 0 : Z;
    }
    public static int
    intersectWidth(this Rectangle r1, Rectangle r2) {
      // Uses horizontal edges. Rectangle.Right is Left + Width, so rectangles that only touch give
      // 0.
      return MyExtensions.intersectLength(
                                          r1.Left, r1.Right, r2.Left, r2.Right);
    }
    public static int
    intersectHeight(this Rectangle r1, Rectangle r2) {
      // Same overlap test as intersectWidth, but on the vertical edges.
      return MyExtensions.intersectLength(
                                          r1.Top, r1.Bottom, r2.Top, r2.Bottom);
    }

    /// <summary>
    /// ラムダの条件式に合致した最初のインデックスを返す
    /// </summary>
    public static int
    firstIndex<T>(this IEnumerable<T> list, Func<T, bool> predicate) {
      // Counts the elements the local predicate has seen. It starts at -1 so that the first call
      // makes it 0, the index of that element.
      int i = -1;
      // Any stops at the first true result, so the captured i is left at the matching element's
      // index.
      bool result = list.Any(PREDICATE);

      // Without a match, i would end at Count - 1 after a full scan, so -1 is returned explicitly.
      // An empty sequence also gives -1.
      return (result) ? i : -1;

      // IEnumerable 内に存在するかどうかを指定されたビジネス ロジックに基づいて評価
      bool PREDICATE(T x) {
        i++;
        return predicate(x);
      }
    }
    /// <summary>
    /// ラムダの条件式に合致しない最初のインデックスを返す
    /// </summary>
    public static int
    firstNotIndex<T>(this IEnumerable<T> list, Func<T, bool> predicate) {
      // Same counter trick as firstIndex, here stopping at the first element the predicate
      // rejects.
      int i = -1;
      bool result = list.Any(PREDICATE);

      // If every element satisfies the predicate, the result is -1.
      return (result) ? i : -1;

      bool PREDICATE(T x) {
        i++;
        return !predicate(x);
      }
    }
    /// <summary>
    /// ラムダの条件式に合致した最初のインデックスを返す
    /// TakeWhile使う版
    /// </summary>
    public static int
    firstIndex2<T>(this IEnumerable<T> list, Func<T, bool> predicate) {
      // Counts the leading elements that fail the predicate. [1,2,3] with x==2 gives 1, but with
      // no match it gives Count (3), not -1.
      return list.TakeWhile(item => !predicate(item)).Count();
    }
    /// <summary>
    /// ラムダの条件式に合致しない最初のインデックスを返す
    /// </summary>
    public static int
    notIndex2<T>(this IEnumerable<T> list, Func<T, bool> predicate) {
      // Counts the leading elements that satisfy the predicate. [2,4,5] with "is even" gives 2; if
      // all match, it gives Count.
      return list.TakeWhile(item => predicate(item)).Count();
    }

    public static int
    findIndex4<T>(this IEnumerable<T> items, Func<T, bool> predicate) {
      // Lazily pairs each element with its zero-based position.
      var itemWithIndices = items.Select((item, index) =>
                                         new { Item = item, Index = index }
                                        );
      // Wraps the index in int? so that no match yields null from FirstOrDefault, rather than 0,
      // which is a real index.
      var indices         = itemWithIndices
        .Where(itemWithIndex => predicate(itemWithIndex.Item))
          .Select(itemWithIndex => new int?(itemWithIndex.Index));

      // Enumeration stops at the first match.
      int? firstIndex = indices.FirstOrDefault();

      return firstIndex.HasValue ? firstIndex.Value : -1;
    }

    public static void
    removeAll<T>(this IList list, Func<T, bool> predicate) {
      // A null list is a no-op.
      if(null == list) {
        return;
      }
      // Matches are snapshotted first, because removing while enumerating the IList would break
      // the enumerator. OfType skips nulls and elements that are not T.
      List<T> removeList = list.OfType<T>().Where(predicate).ToList();
      foreach(T item in removeList) {
        try {
          // Remove deletes the first equal occurrence, so duplicates in removeList remove that
          // many copies. Exceptions, such as from read-only or fixed-size lists, are swallowed and
          // leave the element in place.
          list.Remove(item);
        } catch(Exception) {}
      }
    }
    public static void
    removeAll2<T>(this IList list, Predicate<T> predicate) {
      if(null == list) {
        return;
      }
      // Walks indices from last to first so that RemoveAt never shifts an index not yet visited.
      // For example, Count 3 visits 2, 1, 0.
      foreach(int i in Enumerable.Range(0, list.Count).Reverse()) {
        // The type test guards the cast. Null elements fail it and are kept.
        if((list[i] is T) && predicate((T)list[i])) {
          list.RemoveAt(i);
        }
      }
    }
    /// <summary>
    /// Dictionaryから述語に合致する要素を削除
    /// </summary>
    public static void
    removeAll<TKey, TValue>(this Dictionary<TKey, TValue> dic,
                            Func<TKey, TValue, bool> predicate) {
      // Keys are collected into a list before removal, because changing a Dictionary while
      // enumerating its Keys throws InvalidOperationException.
      List<TKey> removeKeys
        = dic.Keys.Where(k => predicate(k, dic[k])).ToList();
      foreach(TKey k in removeKeys) {
        dic.Remove(k);
      }
    }
    public static void
    removeAll<TKey, TValue>(this Dictionary<TKey, TValue> dic,
                            Func<TValue, bool> predicate) {
      // Same two-pass removal as the overload above, but the predicate sees only the value.
      List<TKey> removeKeys = dic.Keys.Where(k => predicate(dic[k])).ToList();
      foreach(TKey k in removeKeys) {
        dic.Remove(k);
      }
    }

    /// <summary>
    /// 列挙型をビットで合成した値を文字列に変換する
    /// </summary>
    public static string
    FlagsToString<TEnum>(this TEnum flags) where TEnum : struct {
      // Names every defined member whose bits overlap flags, joined by "|". With A=1, B=2, C=4 and
      // flags 5, the result is "A|C". A zero-valued member never appears, and no overlap gives "".
      return string.Join("|",
                         Enum.GetValues(typeof(TEnum)).OfType<TEnum>()
                           .Where(bit => ((uint)(object)flags &
                                          (uint)(object)bit
                                          ) != 0
                                 )
                           .Select(bit => Enum.GetName(typeof(TEnum), bit))
                        );
    }

    /// <summary>
    /// 文字列の拡張
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool
    IsNullOrEmpty(this string str) {
      // Because extension calls compile to static calls, str.IsNullOrEmpty() works on a null
      // reference.
      return string.IsNullOrEmpty(str);
    }
    public static bool
    IsNullOrWhiteSpace(this string str) {
      return string.IsNullOrWhiteSpace(str);
    }
    /// <summary>
    /// 文字列を書式 (書式項目を含みます) に従って置換し、 返します。
    /// string.Format の定義者が別に居たのでこっちでは打ち止め
    /// </summary>
    public static string
    Formats(this string format, params object[] values) {
      // Overload resolution picks the fixed-arity overloads below for one to three arguments.
      // Placeholders beyond the supplied values throw FormatException.
      return string.Format(format, values);
    }
    public static string
    Formats(this string format, object arg0) {
      return string.Format(format, arg0);
    }
    public static string
    Formats(this string format, object arg0, object arg1) {
      return string.Format(format, arg0, arg1);
    }
    public static string
    Formats(this string format, object arg0, object arg1, object arg2) {
      return string.Format(format, arg0, arg1, arg2);
    }
    /// <summary>
    /// 表示できない部分は...に置換: 単一行のみ対応
    /// </summary>
    public static string
    ellipsis(this string text, Font font, int width) {
      // A non-positive width yields an empty string.
      if(width <= 0) {
        return "";
      }
      // The suffix is empty until the first trim. The first check measures text alone, so text
      // that already fits is returned unchanged.
      string more = "";
      // Drops one trailing character per pass until text plus "..." fits. For example, "abcdef"
      // that overflows is measured next as "abcde...", then "abcd...", and so on. Null or empty
      // text skips the loop.
      for(; !text.IsNullOrEmpty(); text = text.Remove(text.Length - 1)) {
        if(TextRenderer.MeasureText(text + more, font).Width <= width) {
          break;
        }
        if(more.IsNullOrEmpty()) {
          more = "...";
        }
      }
      // If the loop empties text, the result is "..." alone. Null text returns "".
      return (text ?? "") + more;
    }

    /// <summary>
    /// 要素がデフォルト値か検査
    /// </summary>
    public static bool
    IsDefaultValue<T>(this T input) {
      // Object.Equals boxes value types and compares against default(T). A null reference-type
      // input returns true.
      return Object.Equals(input, default(T));
    }
    /// <summary>
    /// 型のデフォルト値を返す
    /// </summary>
    /// <returns>The default value.</returns>
    public static T
    GetDefaultValue<T>(this T input) {
      // The input value is ignored; it only lets T be inferred.
      return default(T);
    }

    /// <summary>
    /// Uriクラスを使って相対パスを返す
    /// </summary>
    public static string
    getRelativePath(this string path, string dir) {
      // A blank path returns "".
      if(path.IsNullOrWhiteSpace()) {
        return "";
      }

      try {
        // Both arguments must be absolute. Otherwise Uri throws, and the catch returns "". Without
        // a trailing separator, the last segment of dir is treated as a file: "C:\a\b" and
        // "C:\a\b\c.txt" give "b\c.txt".
        var uri1    = new Uri(dir);
        var uri2    = new Uri(path);
        // When no relative form exists, such as on another drive, MakeRelativeUri returns the
        // absolute target.
        var relPath = uri1.MakeRelativeUri(uri2);
        var res     = relPath.ToString();

        // Decodes percent escapes such as "%20" into a space.
        res = Uri.UnescapeDataString(res);
        // Any "%25" left after one decoding pass becomes "%".
        res = res.Replace("%25", "%");
        // Converts URI separators into Windows backslashes.
        res = res.Replace('/', '\\');

        return res;
      } catch(Exception) {
        return "";
      }
    }
    public static bool
    IsSamePath(this string path1, string path2) {
      // Case-insensitive, culture-sensitive text comparison. Separators and "..\" segments are not
      // normalized, and two nulls compare equal.
      return 0 == String.Compare(path1, path2, true);
    }
    /// <summary>
    /// デバッグログを取る
    /// </summary>
    public static void
    debugLogging(this string text) {
      // Logs go to a Log folder beside the executable.
      string dir =
        Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Log");
      // One file per day, named "<exe name>.yyyy-MM-dd.log", so a new date starts a new file.
      string fname = Path.Combine(dir, (Path.GetFileNameWithoutExtension(
                                            Application.ExecutablePath
                                          ) + "." + DateTime.Now.ToString(
                                            "yyyy-MM-dd"
                                          ) + ".log"));

      // Blank text is skipped, and every exception is swallowed, so logging never throws to the
      // caller.
      try {
        if(text.IsNullOrWhiteSpace()) {
          return;
        }
        // The lock is per process only; other processes writing the same file are not serialized.
        lock(__loggingLock) {
          if(!Directory.Exists(dir)) {
            Directory.CreateDirectory(dir);
          }

          // Opens in append mode with UTF-16 encoding, and closes the file after every line.
          using(var sw = new StreamWriter(fname, true,
                                          Encoding.Unicode
                                         )) {
            // Each line is a timestamp with milliseconds, the text, and the result of
            // Launcher.DebugTime.getcallername(2) in brackets.
            sw.Write(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff ") + text
                     + " [" +
                     Launcher.DebugTime.getcallername(2) + "]" +
                     Environment.NewLine);
          }
        }
      } catch(Exception) {}
    }

    /// <summary>
    /// 縦スクロールバーが表示されているか
    /// </summary>
    public static bool
    isShowScrollbarV(this ListView lv) {
      // A null list view returns false.
      if(null == lv) {
        return false;
      }
      // Width includes borders and a vertical scroll bar, while ClientSize excludes them. A gap
      // above 4 pixels is taken to mean the bar is shown.
      return lv.Width - lv.ClientSize.Width > 4;
    }
    /// <summary>
    /// リストビューのヘッダー部分の矩形、取得できなかったら空
    /// </summary>
    public static Rectangle
    getListViewHeaderRect(this ListView lv) {
      // A null list view gives Rectangle.Empty.
      if(null == lv) {
        return Rectangle.Empty;
      }
      IntPtr header = Launcher.PINVOKE.SendMessage(
                                                   lv.Handle,
                                                   0x101F, // LVM_GETHEADER
                                                   IntPtr.Zero,
                                                   IntPtr.Zero
                                                  );
      // A zero handle means no header was returned, so the result is empty.
      if(header == IntPtr.Zero) {
        return Rectangle.Empty;
      }
      return Launcher.PINVOKE.GetClientRect(header);
    }
    /// <summary>
    /// 縦スクロールバーが表示されているか
    /// </summary>
    public static bool
    isShowScrollbarV(this TreeView tv) {
      // Same width-gap test as the ListView overload.
      if(null == tv) {
        return false;
      }
      return tv.Width - tv.ClientSize.Width > 4;
    }
    /// <summary>
    /// ツリーの全ノードを再帰的に辿る
    /// </summary>
    public static void
    parseTreeNode(this TreeView tv, Action<TreeNode> func) {
      // Any null argument is a no-op.
      if(null == tv || null == tv.Nodes || null == func) {
        return;
      }
      // The delegate is declared null first so the lambda can call itself.
      Action<TreeNodeCollection, Action<TreeNode>> recursive = null;
      recursive = (tnc, func2) => {
        if(null == tnc || null == func2) {
          return;
        }
        // Pre-order depth-first: each node is visited before its children, and siblings in
        // collection order.
        foreach(TreeNode node in tnc) {
          func2(node);
          recursive(node.Nodes, func2);
        }
      };
      // An exception from func silently stops the walk. Nodes already visited stay processed.
      try {
        recursive(tv.Nodes, func);
      } catch(Exception) {}
    }
    /// <summary>
    /// 条件に合致した最初のノードを再帰的に探す、見つからなかったらnull
    /// </summary>
    public static TreeNode
    findTreeNode(this TreeView tv, Func<TreeNode, bool> func) {
      if(null == tv || null == tv.Nodes || null == func) {
        return null;
      }
      // Self-referencing delegate, as in parseTreeNode.
      Func<TreeNodeCollection, Func<TreeNode, bool>, TreeNode> recursive = null;
      recursive = (tnc, func2) => {
        if(null == tnc || null == func2) {
          return null;
        }
        // Pre-order search. With root A holding child B and sibling C, the order is A, B, C, and
        // the first match wins.
        foreach(TreeNode node in tnc) {
          if(func2(node)) {
            return node;
          }
          TreeNode found = recursive(node.Nodes, func2);
          if(null != found) {
            return found;
          }
        }
        return null;
      };
      // An exception is reported the same way as not found: null.
      try {
        return recursive(tv.Nodes, func);
      } catch(Exception) {
        return null;
      }
    }

    /// <summary>
    /// 普通にコントロール作ってSuspendLayout();InitializeComponent();ResumeLayout(false);ってやるとなぜかThreadStateExceptionが・・・
    /// http://stackoverflow.com/questions/31181768/cannot-have-multiple-innitializecomponent
    /// forceはここになくならね
    /// </summary>
    /// <returns>The clone object of the control.</returns>
    public static T
    Clone<T>(this T controlToClone) where T : Control {
      // Reads the public instance properties of the static type T, not of the runtime type.
      PropertyInfo[]
      propInfos    = typeof(T).GetProperties(BindingFlags.Instance |
                                             BindingFlags.Public);
      // Requires a public parameterless constructor. The new control has no parent.
      T             ret         = Activator.CreateInstance<T>();

      foreach(PropertyInfo propInfo in propInfos) {
        // Copies every writable property except WindowTarget. A getter or setter that throws
        // propagates out of Clone.
        if(propInfo.CanWrite && !(propInfo.Name == "WindowTarget")) {
          propInfo.SetValue(ret, propInfo.GetValue(controlToClone, null), null);
        }
      }

      return ret;
    }
    /// <summary>
    /// ToloolStrip複製
    /// </summary>
    public static ToolStripMenuItem
    Clone(this ToolStripMenuItem sourceToolStripMenuItem) {
      ToolStripMenuItem retobject = new ToolStripMenuItem();
      // Keeps readable, writable properties not marked [Browsable(false)], excluding DropDown,
      // sorted by name. A property with no BrowsableAttribute gets false from FirstOrDefault and
      // is kept.
      IEnumerable<PropertyInfo>
      properties          =
        from p in typeof(ToolStripMenuItem).GetProperties()
        let attributes = p.GetCustomAttributes(true)
        let notBrowseable = (from b in attributes
                             where b.GetType() ==
                             typeof(System.ComponentModel.BrowsableAttribute)
                             select!(b as System.ComponentModel
                                           .BrowsableAttribute).Browsable
                            )
                            .FirstOrDefault()
        where !notBrowseable && p.CanRead && p.CanWrite &&
          p.Name != "DropDown"
        orderby p.Name select p;

      // Properties are assigned in name order.
      foreach(PropertyInfo main in properties) {
        object value     = main.GetValue(sourceToolStripMenuItem, null);
        main.SetValue(retobject, value, null);
      }

      // Visible is forced to true regardless of the source.
      retobject.Name         = sourceToolStripMenuItem.Name;
      retobject.Visible      = true;
      // ImageIndex is copied only when set (>= 0), and ImageKey only when non-empty.
      if(sourceToolStripMenuItem.ImageIndex >= 0) {
        retobject.ImageIndex = sourceToolStripMenuItem.ImageIndex;
      }
      if(!sourceToolStripMenuItem.ImageKey.IsNullOrEmpty()) {
        retobject.ImageKey   = sourceToolStripMenuItem.ImageKey;
      }

      // Submenus are cloned recursively and separators recreated. Any other item type is skipped.
      foreach(object o in sourceToolStripMenuItem.DropDownItems) {
        ToolStripItem nitem;

        if(o is ToolStripMenuItem) {
          nitem      = ((ToolStripMenuItem)o).Clone();
        } else if(o is ToolStripSeparator) {
          nitem      = new ToolStripSeparator();
        } else {
          continue;
        }

        retobject.DropDownItems.Add(nitem);
      }
      {
        // ClickのDelegateをコピーするにはリフレクションで無理矢理持ってくる
        // http://stackoverflow.com/questions/5390686/cloning-eventhandlers-in-c-sharp
        Func<IComponent, EventHandlerList> events = component =>
          (EventHandlerList)component.GetType().GetProperty(
            "Events",
            BindingFlags.NonPublic | BindingFlags.Instance
           ).GetValue(component, null);
        // Reads the non-public Events list that Component keeps for its handlers.
        EventHandlerList      ehl = events(retobject);

        // AddHandlers appends all of the source's handlers, so the clone's Click and other events
        // invoke the same delegates.
        ehl.AddHandlers(events(sourceToolStripMenuItem));
      }

      return retobject;
    }
    /// <summary>
    /// リストビューの上の要素のインデックス、取得できなかったらdeafoを返す
    /// </summary>
    public static int
    getTopIndexLV(this ListView lv, int defo = 0) {
      // No top item, as in an empty list, returns defo.
      if(null == lv.TopItem) {
        return defo;
      }
      return lv.TopItem.Index;
    }

    /// <summary>
    /// リストビューのフォーカスのある要素のインデックス、取得できなかったらdeafoを返す
    /// </summary>
    public static int
    getFocusIndexLV(this ListView lv, int defo = 0) {
      // No focused item returns defo.
      if(null == lv.FocusedItem) {
        return defo;
      }
      return lv.FocusedItem.Index;
    }
  }
}
