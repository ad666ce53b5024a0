/*
 * Plain holder for a brand's name, file name and configuration folder name.
 */
namespace BrandContract
{
    public class Info
    {
        public string BrandName { get; set; }
        public string BrandFileName { get; set; }
        public string BrandConfigFolderName { get; set; }
    }


}
