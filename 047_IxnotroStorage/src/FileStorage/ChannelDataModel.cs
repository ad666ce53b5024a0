/*
 * Holds the settings for one channel's storage folder: where it is, the size limit and the chunk
 * size.
 */
namespace Ixnotro.Storage.FileStorage
{
    public class ChannelDataModel
    {
        public ChannelDataModel(string path, int size, int chunkSize)
        {
            Path = path;
            Size = size;
            ChunkSize = chunkSize;
        }

        public string Path { get; }
        public int Size { get; }
        public int ChunkSize { get; }
    }
}
