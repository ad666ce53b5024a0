using System;
using System.Collections.Generic;
using UtilsCommon;

namespace Ixnotro.Common.Types
{

    [Serializable]
    public class MediaStoragePackModel
    {
        public MimeType MType { get; set; }
        public int Index { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public DateTime Time { get; set; }

        public MediaStoragePackModel()
        {
            
        }


    }

    public static class MediaStoragePackEx
    {
        public static MediaStoragePackModel Convert(this MediaStoragePack dev)
        {
            if (dev == null) return null;
            return new MediaStoragePackModel
            {
                FileName = dev.FileName,
                FileExtension = dev.FileExtension,
                Index = dev.Index,
                MType = dev.MType,
                Time = dev.Time == DateTime.MinValue ? new DateTime(0, DateTimeKind.Utc) : dev.Time
            };
        }

        public static MediaStoragePack Convert(this MediaStoragePackModel model)
        {
            if (model == null) return null; 
            return MediaStoragePack.MediaStoragePackCreate(model.MType, model.Index, 
                model.FileName, model.Time);
        }
    }

    [Serializable]
    public class MediaStoragePack
    {
        public string FullFileName => FileName + "." + FileExtension;

        public MimeType MType { get; }
        public int Index { get; }
        public string FileName { get; }
        public string FileExtension { get; }
        public DateTime Time { get; }

        private static readonly IReadOnlyDictionary<MimeType, string> Extensions = new Dictionary<MimeType, string>()
        {
            [MimeType.Image] = "jpg",
            [MimeType.Video] = "avi",
        };

        public MediaStoragePack(MimeType mtype, string fileName, DateTime time)
        {
            MType = mtype;
            FileName = fileName;
            FileExtension = Extensions[mtype];
            Time = time;
            Index = fileName.GetCRC();
        }

        private MediaStoragePack(MimeType mtype, int index, string fileName, DateTime time)
        {
            MType = mtype;
            FileName = fileName;
            FileExtension = Extensions[mtype];
            Time = time;
            Index = index;
        }

        public static MediaStoragePack MediaStoragePackCreate(MimeType mtype, int index, string fileName, DateTime time)
        {
            return new MediaStoragePack(mtype, index, fileName, time);
        }
    }
}
