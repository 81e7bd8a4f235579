/*
 * Turns the many shapes a caller may pass as request data into a CollectionDataBase whose Data
 * holds DataBase payloads. These shapes are single byte arrays, files or strings, their arrays,
 * lists and collections, or mixed object sequences. A single value is wrapped in one payload, and
 * a sequence of byte arrays or files becomes one ByteArraysData or FilesInfoData. Mixed object
 * sequences go through PrepearData. It scans for byte arrays, then files, then strings, and
 * appends at most one payload per kind in that order. Elements of any other type are dropped.
 */
using Activities.HTTP.Core.AbstractClasses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Activities.HTTP.Core.AbstractClasses
{
    public class CollectionDataBase
    {
        /// <summary>
        /// Set only by the constructor or the conversions below; the parameterless constructor
        /// leaves it null.
        /// </summary>
        public IEnumerable<DataBase> Data { get; private set; }
        public CollectionDataBase() { }
        public CollectionDataBase(IEnumerable<DataBase> dataIEnumerable)
        {
            Data = dataIEnumerable;
        }

        #region CreateDataBase
        /// <summary>
        /// Each single-value conversion builds a one-element Data array, so a lone byte array, file
        /// or string yields exactly one payload.
        /// </summary>
        public static implicit operator CollectionDataBase(byte[] byteArray)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { new ByteArrayData(byteArray) };
            return collectionBaseData;
        }

        public static implicit operator CollectionDataBase(FileInfo fileInfo)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { new FileInfoData(fileInfo) };
            return collectionBaseData;
        }

        public static implicit operator CollectionDataBase(string stringData)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { new StringData(stringData) };
            return collectionBaseData;
        }

        // byte[]
        public static ByteArraysData CreateBytesInfoData(IEnumerable<byte[]> byteArrayIEnumerable)
        {
            return new ByteArraysData(byteArrayIEnumerable);
        }

        /// <summary>
        /// The whole jagged array becomes a single ByteArraysData, not one payload per inner array.
        /// </summary>
        public static implicit operator CollectionDataBase(byte[][] bytesArrays)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { CreateBytesInfoData(bytesArrays) };
            return collectionBaseData;
        }

        public static implicit operator CollectionDataBase(List<byte[]> listByteArray)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { CreateBytesInfoData(listByteArray) };
            return collectionBaseData;
        }

        public static implicit operator CollectionDataBase(System.Collections.ObjectModel.Collection<byte[]> byteCollection)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { CreateBytesInfoData(byteCollection) };
            return collectionBaseData;
        }

        // FileInfo
        public static FilesInfoData CreateFilesInfoData(IEnumerable<FileInfo> iEnumerableFileInfo)
        {
            return new FilesInfoData(iEnumerableFileInfo);
        }

        public static implicit operator CollectionDataBase(FileInfo[] fileInfoArray)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { CreateFilesInfoData(fileInfoArray) };
            return collectionBaseData;
        }

        public static implicit operator CollectionDataBase(List<FileInfo> fileInfoList)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { CreateFilesInfoData(fileInfoList) };
            return collectionBaseData;
        }

        public static implicit operator CollectionDataBase(System.Collections.ObjectModel.Collection<FileInfo> fileInfoCollection)
        {
            var collectionBaseData = new CollectionDataBase();
            collectionBaseData.Data = new DataBase[] { CreateFilesInfoData(fileInfoCollection) };
            return collectionBaseData;
        }

        // IEnumerable
        public static implicit operator CollectionDataBase(object[] objectData)
        {
            return PrepearData(objectData);
        }

        public static implicit operator CollectionDataBase(List<object> objectList)
        {
            return PrepearData(objectList);
        }

        /// <summary>
        /// Serves arrays that no more specific conversion matches. Elements are boxed into a
        /// List&lt;object&gt; so PrepearData can scan them; for example, an int[] yields an empty
        /// Data list because no element is a byte array, file or string.
        /// </summary>
        public static implicit operator CollectionDataBase(Array array)
        {
            List<object> objectList = new List<object>();
            foreach (object item in array)
            {
                objectList.Add(item);
            }
            return PrepearData(objectList);
        }

        public static implicit operator CollectionDataBase(System.Collections.ObjectModel.Collection<object> datas)
        {
            return PrepearData(datas);
        }
        #endregion
        #region private
        /// <summary>
        /// The search order fixes the order of payloads in Data: bytes first, files second, strings
        /// last. For {"a", bytes, "b"} the result is [ByteArrayData, StringData].
        /// </summary>
        private static CollectionDataBase PrepearData(IEnumerable<object> objectIenumerable)
        {
            List<DataBase> dataBases = new List<DataBase>();

            SearchByteData(objectIenumerable, dataBases);

            SearchFileInfo(objectIenumerable, dataBases);

            SearchString(objectIenumerable, dataBases);

            return new CollectionDataBase(dataBases);
        }

        private static void SearchString(IEnumerable<object> objectIenumerable, List<DataBase> dataBases)
        {
            // All strings merge into one StringData joined by newlines, so {"a","b"} gives "a" +
            // NewLine + "b"; with no strings, no payload is added.
            var stringsConvert = objectIenumerable.OfType<string>();
            if (stringsConvert.Count() > 0)
            {
                var joinStrings = string.Join(System.Environment.NewLine, stringsConvert);
                dataBases.Add(new StringData(joinStrings));
            }
        }

        private static void SearchFileInfo(IEnumerable<object> objectIenumerable, List<DataBase> dataBases)
        {
            // Nested file sequences, such as FileInfo arrays or lists inside the object sequence,
            // and single FileInfo items are matched separately.
            var manyFiles = objectIenumerable.OfType<IEnumerable<FileInfo>>();
            var oneFiles = objectIenumerable.OfType<FileInfo>();
            // When any nested sequence exists, all nested files come first and the single ones
            // follow, all in one FilesInfoData.
            if (manyFiles != null && manyFiles.Count() > 0)
            {
                List<FileInfo> joinFilesInfos = new List<FileInfo>();
                foreach (var item in manyFiles)
                {
                    joinFilesInfos.AddRange(item);
                }
                foreach (var file in oneFiles)
                {
                    joinFilesInfos.Add(file);
                }
                dataBases.Add(CreateFilesInfoData(joinFilesInfos));
            }
            else if (oneFiles != null && oneFiles.Count() > 0)
            {
                // Without nested sequences, one file keeps the single-file type and two or more
                // share a FilesInfoData.
                if (oneFiles.Count() == 1)
                {
                    dataBases.Add(new FileInfoData(oneFiles.First()));
                }
                else
                {
                    dataBases.Add(CreateFilesInfoData(oneFiles));
                }
            }
        }

        private static void SearchByteData(IEnumerable<object> objectIenumerable, List<DataBase> dataBases)
        {
            var byteDatas = objectIenumerable.OfType<byte[]>();
            // One byte array becomes ByteArrayData, two or more go together into a ByteArraysData,
            // and none adds nothing.
            if (byteDatas?.Count() == 1)
            {
                dataBases.Add(new ByteArrayData(byteDatas.First()));
            }
            else if (byteDatas != null && byteDatas.Count() > 1)
            {
                dataBases.Add(CreateBytesInfoData(byteDatas));
            }
        }
        #endregion
    }
}
