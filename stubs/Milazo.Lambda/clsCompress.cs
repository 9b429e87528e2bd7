// Replacement of the maker's support library, written from its callers: zips the given files.
using System;
using System.IO;
using System.IO.Compression;

namespace Milazo.Lambda
{
    public class clsCompress
    {
        public clsRet xCompress(String[] InFiles, String OutFile)
        {
            clsRet vRet = new clsRet();
            try
            {
                using (ZipArchive vZip = ZipFile.Open(OutFile, ZipArchiveMode.Create))
                {
                    foreach (String vInFile in InFiles)
                    {
                        vZip.CreateEntryFromFile(vInFile, Path.GetFileName(vInFile));
                    }
                }
            }
            catch (Exception ex)
            {
                vRet.xSetError(ex.Message);
            }
            return vRet;
        }
    }
}
