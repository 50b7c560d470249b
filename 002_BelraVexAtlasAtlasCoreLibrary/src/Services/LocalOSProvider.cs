using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasCoreLibrary.Services;

public class LocalOSProvider
{
    #region general

    /// <summary>
    /// Чтение файла из локальной памяти ПК по его абсолютному пути.
    /// </summary>
    /// <param name="filePath">Абсолютный путь файла</param>
    public async Task<byte[]?> ReadFileBytes(string filePath, CancellationToken token = default)
    {
        try
        {
            return await File.ReadAllBytesAsync(filePath, token);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return null;
        }
    }

    /// <summary>
    /// Чтение файла построчно из локальной памяти ПК по его абсолютному пути.
    /// </summary>
    /// <param name="filePath">Абсолютный путь файла.</param>
    /// <param name="endLine">Последняя строка для чтения файла.</param>
    /// <param name="token">Маркер отмены для отмены процесса.</param>
    public async Task<List<string>?> ReadFileToLine(string filePath, int endLine, CancellationToken token = default)
    {
        try
        {
            var linesRead = 0;
            var result = new List<string>(endLine);
            using (var reader = new StreamReader(filePath))
            {
                string? line;
                while (linesRead < endLine && ((line = await reader.ReadLineAsync(token)) != null))
                {
                    result.Add(line);
                    linesRead++;
                }
            }
            return result;

        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return null;
        }
    }

    #endregion

    #region write

    /// <summary>
    /// Запись файла в локальную память ПК
    /// </summary>
    /// <param name="filePath"> Абсолютный путь к файлу</param>
    /// <param name="content"> Содержимое для записи</param>
    public async Task<bool> WriteFile(string filePath, string content, CancellationToken token = default)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            await File.WriteAllTextAsync(filePath, content, token);
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return false;
        }
    }

    public async Task<bool> WriteFile(string filePath, byte[] content, CancellationToken token = default)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            await File.WriteAllBytesAsync(filePath, content, token);
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return false;
        }
    }

    #endregion
}
