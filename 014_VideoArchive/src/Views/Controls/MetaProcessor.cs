using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Control.ArchivePlayer;
using Loggers;
using MetadataRenderer;
using MetadataRenderer.Models;
using System;
using System.IO;
using UtilsCommon;

namespace VideoArchive.Views.Controls
{
    class MetaProcessor     // чтение архиваа.  fo time - вычисление объекта
    {
        private readonly BrandContract.IServiceResources _serviceResources;

        public MetaProcessor(BrandContract.IServiceResources serviceResources)
        {
            _serviceResources = serviceResources;
        }

        ArchiveMetadata _meta;
        string _filePath = "";

        public void NextFile(FileTime ftime)
        {
            if (_filePath != ftime.Path)
            {
                _meta = null;
                _filePath = ftime.Path;
                try
                {
                    var fileInfo = new FileInfo(ftime.Path + ".bin");
                    if (fileInfo.Exists)
                    {
                        _meta = fileInfo.BinaryDeserialize<ArchiveMetadata>();
                    }
                    else
                    {
                        _meta = null;
                    }
                }
                catch (Exception e)
                {
                    e.Log();
                }
            }

            
        }
        public void Stop() => _meta = null;

        public RenderModel GetForTime(double milliseconds)
        {
            if (_meta is null) return null;
            return new RenderMetaAdapter(_serviceResources).ConvertArchive(_meta, milliseconds);
        }
    }
}
