/*
 * Keeps a list of file names under one directory, either creating numbered files or registering
 * existing ones, and can pack every listed file into a zip in that same directory. The list drives
 * both the numbering in GetNextFile and the contents of GenerateZip, so files must be created or
 * added before GenerateZip is called. With cleanUp set, Dispose removes every file directly in the
 * directory, including a generated zip.
 */
using log4net;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace TELLERA.Components.Synchronization
{
    public class SyncFileManager : IDisposable
    {
        private readonly string m_location;
        private readonly string m_baseFileName;
        private readonly int m_retryCount;
        private readonly int m_timeout;
        private readonly bool m_cleanUp;
        private readonly ILog m_logger = LogManager.GetLogger(typeof(SyncFileManager));
        private readonly List<string> m_fileList = new List<string>();

        public SyncFileManager(string location, string baseFileName, int retryCount, int timeoutMin, bool cleanUp)
        {
            m_location = location;
            m_baseFileName = baseFileName;
            m_timeout = timeoutMin;
            m_retryCount = retryCount;
            m_cleanUp = cleanUp;
            // Creates the directory up front so later file and zip streams can be opened in it.
            if (!System.IO.Directory.Exists(location))
            {
                System.IO.Directory.CreateDirectory(location);
            }
        }

        public int Count()
        {
            return m_fileList.Count;
        }

        public FileStream GetNextFile()
        {
            // The index is the count before this file is added, so a base name of "part{0}.xml"
            // yields part0.xml, then part1.xml. Names registered through AddFile also advance the
            // index.
            string fileName = string.Format(m_baseFileName, m_fileList.Count);

            // Add to list
            m_fileList.Add(fileName);

            // FileMode.Create overwrites an existing file of that name, and the caller must
            // dispose the returned stream.
            return new FileStream(Path.Combine(m_location, fileName), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        }

        public void AddFile(string filename)
        {
            m_fileList.Add(filename);
        }

        public string GenerateZip(string zipFileName)
        {
            string compressionLocation = Path.Combine(m_location, zipFileName);

            using (FileStream zipFileStream = new FileStream(compressionLocation, FileMode.Create))
            {
                using (ZipArchive archive = new ZipArchive(zipFileStream, ZipArchiveMode.Create))
                {
                    // 4K buffer
                    byte[] objbuffer = new byte[4096];

                    foreach (string completePath in m_fileList)
                    {
                        string fullFileName = Path.Combine(m_location, completePath);
                        m_logger.Debug("Adding file to zip " + fullFileName);
                        // The entry is named exactly as registered, so a relative name with
                        // folders keeps that structure inside the archive.
                        ZipArchiveEntry entry = archive.CreateEntry(completePath, CompressionLevel.Optimal);
                        entry.LastWriteTime = DateTime.Now;

                        // Need to create an input stream
                        using (Stream zipEntryStream = entry.Open())
                        {
                            using (FileStream inputStream = File.OpenRead(fullFileName))
                            {
                                int count;

                                // Read while data
                                do
                                {
                                    // The final Read returns 0, so one zero-length Write happens
                                    // before the loop ends.
                                    count = inputStream.Read(objbuffer, 0, objbuffer.Length);
                                    zipEntryStream.Write(objbuffer, 0, count);
                                } while (count > 0);
                            } // inputStream
                        } // zipEntryStream
                    }//foreach
                }// Archive
            }// zipFileStream
            return compressionLocation;
        }//GenerateZip

        public void DeleteFiles(bool delDirectory)
        {
            if (delDirectory)
            {
                System.IO.Directory.Delete(m_location, true);
            }
            else
            {
                // GetFiles returns full paths, and Path.Combine returns a rooted second argument
                // unchanged, so each file is deleted at its own path. Subdirectories are left in
                // place.
                foreach (string file in System.IO.Directory.GetFiles(m_location))
                {

                    File.Delete(Path.Combine(m_location, file));
                }
            }//if dir
        }//DeleteFiles

        public void Dispose()
        {
            if (m_cleanUp)
            {
                DeleteFiles(false);
            }
        }//SyncFileManager
    }//class
}//namespace
