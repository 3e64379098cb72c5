/*
 * Stores a LocalTelemetryContainer as a zipped JSON file named .teleData in a given folder, and
 * can read it back or delete it. Each method rebuilds the path from the same two readonly fields,
 * and a fixed password is handed to the zip helper on both read and write. Read returns null when
 * the folder or file is missing or when reading throws. Write creates the folder, deletes an
 * existing file of 5 MiB or more, then serializes, and ignores any exception from either step.
 */
using System;
using System.IO;
using AlbeLix.Helper;
using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Local.Interfaces;
using DrabeRex.Model.Telemetry.Local.Models;

namespace DrabeRex.Model.Telemetry.Local
{
    public class LocalTelemetryEndpoint : ILocalTelemetryEndpoint
    {
        private readonly string _sourceFolder;
        private readonly string _password = "LOCAL_TELEMETRY_PASSWORD_PLACEHOLDER";
        private readonly string _telemetryFile = ".teleData";
        
        public LocalTelemetryEndpoint(string sourceFolder)
        {
            Guard.ThrowIfNullOrWhitespace(sourceFolder, nameof(sourceFolder));
            _sourceFolder = sourceFolder;
        }

        public LocalTelemetryContainer Read()
        {
            if (!Directory.Exists(_sourceFolder))
                return null;

            var fullPath = Path.Combine(_sourceFolder, _telemetryFile);
            if (!File.Exists(fullPath))
                return null;
            
            Directory.CreateDirectory(_sourceFolder);
            try
            {
                // These are the same file name, path and password that Write passes, so Read opens
                // what Write produced.
                return ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalTelemetryContainer>(_telemetryFile, fullPath, _password);
            }
            catch (Exception)
            {
                // Any exception, such as a damaged file, yields null, the same result as a missing
                // file, so callers cannot tell the two apart.
                return null;
            }
        }

        public void Write(LocalTelemetryContainer data)
        {
            Guard.ThrowIfNull(data, nameof(data));
            Directory.CreateDirectory(_sourceFolder);
            var fullPath = Path.Combine(_sourceFolder, _telemetryFile);
            try
            {
                var fileInfo = new FileInfo(fullPath);
                // 1048576 * 5 = 5,242,880 bytes. A file of that size or larger is deleted before
                // the new data is serialized.
                if (fileInfo.Exists && fileInfo.Length >= 1048576 * 5)
                {
                    fileInfo.Delete();
                }
            }
            catch (Exception)
            {
                //ignored
            }

            // A failed write is ignored, so the caller gets no signal that the data was not
            // stored.
            try
            {
                ZippedJsonSerializationHelper.SerializeToFileInZip<LocalTelemetryContainer>(data,
                    _telemetryFile, fullPath, _password);
            }
            catch (Exception)
            {
                //ignored
            }
        }
        

        public void Delete()
        {
            if (!Directory.Exists(_sourceFolder))
                return;

            if (!File.Exists(Path.Combine(_sourceFolder, _telemetryFile)))
                return;
            
            // Unlike Read and Write, this catches nothing, so an exception from File.Delete
            // reaches the caller.
            File.Delete(Path.Combine(_sourceFolder, _telemetryFile));
        }
    }
}
