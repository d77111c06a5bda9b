using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds unlocked chapters as MD5 hex strings of their IDs, not the IDs themselves. Every lookup
/// hashes the ID again.
/// </summary>
public class UnlockedChapterManager
{
    private MD5 _md5Hash;

    private List<string> _unlockedChapterHashes = new List<string>();

    public UnlockedChapterManager()
    {
        _md5Hash = MD5.Create();
    }

    public List<string> GetAllUnlockedChapterHashes()
    {
        // Returns the live list, so changes made by the caller alter this manager's state.
        return _unlockedChapterHashes;
    }

    public void SetAllUnlockedChapterHashes(List<string> hashes)
    {
        // Copies the input, so later changes to the caller's list have no effect here. Duplicates
        // in it are kept.
        _unlockedChapterHashes = new List<string>(hashes);
    }

    public void UnlockChapter(string chapterId)
    {
        string hash = GetMd5Hash(chapterId);
        if (!_unlockedChapterHashes.Contains(hash))
        {
            _unlockedChapterHashes.Add(hash);
        }
    }

    public bool IsChapterUnlocked(string chapterId)
    {
        return _unlockedChapterHashes.Contains(GetMd5Hash(chapterId));
    }

    public void ClearUnlockedChapters()
    {
        _unlockedChapterHashes.Clear();
    }

    private string GetMd5Hash(string input)
    {
        // Convert the input string to a byte array and compute the hash.
        byte[] data = _md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so each hash is 32 characters. Hashes
            // loaded from elsewhere must use lowercase to match.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }
}
