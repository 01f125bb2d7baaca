using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class ZipUtils
{
    public ZipUtils()
    {
    }

    public static void zipFiles(string pZipFilePath, string[] pFilesToZip)
    {
        MemoryStream outputMemoryStream = new MemoryStream();
        ZipOutputStream zipOutputStream = new ZipOutputStream(outputMemoryStream);

        zipOutputStream.SetLevel(9); //0-9, 9 being the highest compression
        zipOutputStream.UseZip64 = UseZip64.Off;

        foreach (string lFile in pFilesToZip)
        {
            FileStream lFileStream = new FileStream(lFile, FileMode.Open, FileAccess.Read);
            byte[] gBuffer = new byte[lFileStream.Length];
            lFileStream.Read(gBuffer, 0, Convert.ToInt32(lFileStream.Length));
            lFileStream.Close();
            MemoryStream gBufferStream = new MemoryStream(gBuffer);

            string[] split = lFile.Split(new Char[] { '/' });
            string fileName = split[split.Length - 1];

            Dbg.Log(fileName);

            ZipEntry gEntry = new ZipEntry(fileName);
            gEntry.DateTime = DateTime.Now;
            zipOutputStream.PutNextEntry(gEntry);
            ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(gBufferStream, zipOutputStream, new byte[4096]);
            zipOutputStream.CloseEntry();
        }

        zipOutputStream.IsStreamOwner = false;
        zipOutputStream.Close();

        outputMemoryStream.Position = 0;
        FileStream zipFileStream = new FileStream(pZipFilePath, FileMode.Create, FileAccess.Write);
        byte[] zipBytes = new byte[outputMemoryStream.Length];
        outputMemoryStream.Read(zipBytes, 0, Convert.ToInt32(outputMemoryStream.Length));
        zipFileStream.Write(zipBytes, 0, zipBytes.Length);
        zipFileStream.Close();
        outputMemoryStream.Close();
    }

    public static bool unzip(string pFile, string pDest)
    {
        if (!File.Exists(pFile)) {
            return false;
        }

        if (!Directory.Exists(pDest))
        {
            return false;
        }

        using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(pFile)))
        {
            ZipEntry zipEntry;
            while ((zipEntry = zipInputStream.GetNextEntry()) != null) {
                if (!zipEntry.Name.Contains("__MACOSX/"))
                {
                    if (!IsInsideFolder(pDest, pDest + "/" + zipEntry.Name))
                    {
                        continue;
                    }

                    string directory = Path.GetDirectoryName(zipEntry.Name);
                    string fileName = Path.GetFileName(zipEntry.Name);

                    if (directory.Length > 0)
                    {
                        Directory.CreateDirectory(pDest + "/" + directory);
                    }

                    if (fileName != String.Empty)
                    {
                        string lPath = pDest + "/";
                        lPath += zipEntry.Name;
                        int size = 2048;
                        byte[] data = new byte[size];
                        MemoryStream content = new MemoryStream();
                        while (true)
                        {
                            size = zipInputStream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                content.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        File.WriteAllBytes(lPath, content.ToArray());
                    }
                }
            }
        }

        return true;
    }

    private static bool IsInsideFolder(string pBase, string pPath)
    {
        string lBase = Path.GetFullPath(pBase).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string lFull = Path.GetFullPath(pPath);
        return lFull.StartsWith(lBase, StringComparison.Ordinal);
    }
}
