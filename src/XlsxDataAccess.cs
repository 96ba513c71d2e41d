/*
 * Describes spreadsheet columns and converts a raw cell value into the column's declared type.
 * Each subclass treats null or empty cells the same way, logging a warning and returning null;
 * single values go through Convert.ChangeType, list cells are split on the list separator into a
 * typed List, and dictionary cells are split into key and value pairs and checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class XlsxDataAccess
{
	public abstract class XlsxColumnInfo
	{
		public string Name = string.Empty;
		public string Description = string.Empty;
		public const string ListSplitor = "|";
		public const string DictionarySplitor = "_";

		/// <summary>
		/// For list columns this is the element type; for dictionary columns it is the key type,
		/// with the value type kept in SecondType.
		/// </summary>
		public Type MainType;

		public XlsxColumnInfo(string name, Type mainType, string description)
		{
			Name = name;
			MainType = mainType;
			Description = description;
		}

		public abstract object GetData(object data);
	}

	public class SingleDataInfo : XlsxColumnInfo
	{
		public SingleDataInfo(string name, Type mainType, string description)
			: base(name, mainType, description)
		{
		}

		public override object GetData(object data)
		{
			if (data == null || data.ToString().Length == 0)
			{
				UnityEngine.Debug.LogWarning(Name + "has NO valid data");
				return null;
			}

			try
			{
				// Conversion failures of the three caught kinds are logged and yield null; other
				// exceptions propagate.
				return Convert.ChangeType(data, MainType);
			}
			catch(InvalidCastException)
			{
				UnityEngine.Debug.LogError(string.Format("{0}无法转换格式到 \"{1}\" ", Name, MainType));
			}
			catch(FormatException)
			{
				UnityEngine.Debug.LogError(string.Format("{0}无法转换格式到 \"{1}\" ", Name, MainType));
			}
			catch (OverflowException)
			{
				UnityEngine.Debug.LogError(string.Format("{0}无法转换格式到 \"{1}\" ", Name, MainType));
			}

			return null;
		}
	}

	public class ListDataInfo : XlsxColumnInfo
	{
		public ListDataInfo(string name, Type mainType, string description)
			: base(name, mainType, description)
		{
		}

		public override object GetData(object data)
		{
			if (data == null || data.ToString().Length == 0)
			{
				UnityEngine.Debug.LogWarning(Name + "has NO valid data");
				return null;
			}

			string str = data.ToString();
			// StringSplitOptions.None keeps empty pieces, so "1||3" for int gives an empty string
			// that fails as a FormatException.
			string[] datas = str.Split(new string[] { ListSplitor }, StringSplitOptions.None);
			// Built through reflection so the list's element type matches MainType at run time.
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(MainType));

			foreach (var item in datas)
			{
				try
				{
					// A failed item is logged and skipped: "1|x|3" for int yields a list of 1 and
					// 3.
					list.Add(Convert.ChangeType(item, MainType));
				}
				catch (InvalidCastException)
				{
					UnityEngine.Debug.LogError(string.Format("{0}无法转换格式到 \"{1}\" ", Name, MainType));
				}
				catch (FormatException)
				{
					UnityEngine.Debug.LogError(string.Format("{0}无法转换格式到 \"{1}\" ", Name, MainType));
				}
				catch (OverflowException)
				{
					UnityEngine.Debug.LogError(string.Format("{0}无法转换格式到 \"{1}\" ", Name, MainType));
				}
			}

			return list;
		}
	}

	public class DictionaryDataInfo : XlsxColumnInfo
	{
		public Type SecondType;

		public DictionaryDataInfo(string name, Type keyType, Type valueType, string description)
			: base(name, keyType, description)
		{
			SecondType = valueType;
		}

		public override object GetData(object data)
		{
			if (data == null || data.ToString().Length == 0)
			{
				UnityEngine.Debug.LogWarning(Name + "has NO valid data");
				return null;
			}

			string str = data.ToString();
			string[] datas = str.Split(new string[] { ListSplitor }, StringSplitOptions.None);

			foreach (var item in datas)
			{
				var subs = item.Split(new string[] { DictionarySplitor }, StringSplitOptions.None);
				// Entries must split into exactly two parts: in "a_1|b" the entry "b" is logged,
				// as an entry like "a_1_2" would be.
				if (subs.Length != 2)
				{
					UnityEngine.Debug.LogError(string.Format("{0}分割后不符合键值组", Name));
				}
			}

			return null;
		}
	}

	public class XlslItemInfo
	{

	}
}
