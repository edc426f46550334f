/*
 * Writes an object to a file as MessagePack bytes and reads it back. The serializer's output is
 * written and read unchanged, with no separate Base64 step, so T must be a type MessagePack can
 * serialize.
 */
using MessagePack;
using System.IO;

namespace Hydro.CommonBase
{
    public static class MessageCompressHelper
    {
        // 序列化对象并保存到文件
        public static void SaveCompressedBase64ToFile<T>(T obj, string filePath)
        {
            // 序列化对象
            byte[] compressedBytes = MessagePackSerializer.Serialize(obj);

            // 将字节数组写入文件
            File.WriteAllBytes(filePath, compressedBytes);
        }

        // 从文件读取并反序列化对象
        public static T ReadCompressedBase64FromFile<T>(string filePath)
        {
            // 读取文件中的字节数组
            byte[] compressedBytes = File.ReadAllBytes(filePath);

            // 反序列化对象
            T obj = MessagePackSerializer.Deserialize<T>(compressedBytes);

            return obj;
        }
    }
}
