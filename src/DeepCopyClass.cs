/*
 * Makes deep copies of objects and writes them to files, either through BinaryFormatter or by
 * walking fields with reflection. DeepCopyByBin round-trips the object through an in-memory binary
 * stream, and SerialToFile writes the same binary form to disk. DeepCopy recurses over arrays and
 * over the fields of each class, returning value types and strings as they are. CloneModel copies
 * the public properties and public fields of a type, passing each value through DeepCopy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows;

namespace Hydro.CommonBase
{
    public static class DeepCopyClass
    {
        //序列化深拷贝
        public static T DeepCopyByBin<T>(this T obj)
        {
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole object graph must be serializable for BinaryFormatter; the result is
                // rebuilt from the bytes, so it shares no references with the source.
                BinaryFormatter bf = new BinaryFormatter();
                //序列化成流
                bf.Serialize(ms, obj);
                // After writing, the position sits at the end of the stream, so it is moved back
                // to the start before deserializing.
                ms.Seek(0, SeekOrigin.Begin);
                //反序列化成对象
                retval = bf.Deserialize(ms);
                ms.Close();
            }
            return (T)retval;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file; serialization errors are printed to the
        /// console and rethrown, so the caller learns that the save failed.
        /// </summary>
        public static void SerialToFile(this object obj, string filePath)
        {
            // If opening the file fails, the exception comes from this line before the try block,
            // so nothing is printed.
            FileStream fs = new FileStream(filePath, FileMode.Create);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fs, obj);
                Console.WriteLine("对象已经成功序列化并保存到文件中！");
            }
            catch (Exception ex)
            {
                Console.WriteLine("发生错误：" + ex.Message);
                throw;
            }
            finally
            {
                fs.Close();
            }
        }

        //递归深拷贝
        #region 手动递归拷贝对象
        private static T CloneModel<T>(T oModel)
        {
            T newInstance = default(T);
            Type type = typeof(T);
            // Activator.CreateInstance needs a public parameterless constructor on T, or it
            // throws; the same holds for every class that DeepCopy creates.
            newInstance = (T)Activator.CreateInstance(type);
            // Only public properties and public fields are visited here, whereas DeepCopy also
            // reads private fields.
            PropertyInfo[] proprety = type.GetProperties();//属性
            foreach (PropertyInfo item in proprety)
            {
                object oValue = item.GetValue(oModel, null);
                item.SetValue(newInstance, DeepCopy(oValue), null);
            }
            //复制字段
            FieldInfo[] fieldInfos = type.GetFields();
            foreach (FieldInfo item in fieldInfos)
            {
                object oValue = item.GetValue(oModel);
                item.SetValue(newInstance, DeepCopy(oValue));
            }
            return newInstance;
        }
        /// <summary>
        /// Copies every instance field of a class recursively, private ones and those of its base
        /// classes included; a reference cycle in the graph recurses with no end.
        /// </summary>
        public static object DeepCopy(this object obj)
        {
            if (obj == null)
                return null;
            Type type = obj.GetType();
            //值类型 && 字符串类型，直接返回
            if (type.IsValueType || type == typeof(string))
            {
                // Boxed value types are handed back unchanged, so reference-typed fields inside a
                // struct are shared between the source and the copy.
                return obj;
            }
            else if (type.IsArray) //数组类型
            {
                Type elementType = type.GetElementType();
                var array = obj as Array;
                // Each element is copied through DeepCopy into a new array with the same element
                // type and length.
                Array copiedArray = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copiedArray.SetValue(DeepCopy(array.GetValue(i)), i);
                }
                // For a one-dimensional array, the new array already has the source's type, so
                // Convert.ChangeType returns it unchanged.
                return Convert.ChangeType(copiedArray, obj.GetType());
            }
            else if (type.IsClass) //引用类型 
            {
                // Needs a public parameterless constructor; whatever that constructor assigns is
                // then overwritten by the copied field values.
                object toret = Activator.CreateInstance(obj.GetType());
                var fields = new List<FieldInfo>();
                // Using DeclaredOnly on each level of the base-type chain collects each field
                // once, including private fields of base classes that GetFields on the derived
                // type alone would not return.
                for (Type t = type; t != null; t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
                foreach (FieldInfo field in fields)
                {
                    object fieldValue = field.GetValue(obj);
                    // Null fields stay null in the copy, whatever the constructor assigned to them.
                    if (fieldValue == null)
                        field.SetValue(toret, null);
                    else
                        field.SetValue(toret, DeepCopy(fieldValue));
                }
                return toret;
            }
            else
                throw new ArgumentException("Unknown type");
        }
        #endregion
    }
}
