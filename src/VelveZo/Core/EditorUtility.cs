/*
 * Copies a file from a folder under the current working directory into the directory that holds
 * the built project, and skips the copy when the target already has the same last-write time and
 * length. A missing source or a failed copy is reported as a warning, not an exception.
 */
using System.IO;
using UnityEngine;

namespace VelveZo.Core
{
    public class EditorUtility
    {
        public static void CopyFile(string filename, string outputfilename, string pathToFile, string pathToBuiltProject)
        {
            var workingDirectory = Directory.GetCurrentDirectory();

            string unityDLL = Path.Combine(Path.Combine(workingDirectory, pathToFile), filename);
            // Only the directory part of pathToBuiltProject is kept, so the output lands beside
            // the built project rather than inside it.
            string projectDLL = Path.Combine(Path.GetDirectoryName(pathToBuiltProject), outputfilename);
            if (!File.Exists(unityDLL))
            {
                Debug.LogWarning(string.Format("Could not copy {0} into the project root. {0} could not be found in '{1}'. Place {0} from the redist into the project root manually.", filename, pathToFile));

                return;
            }

            if (File.Exists(projectDLL) && File.GetLastWriteTime(unityDLL) == File.GetLastWriteTime(projectDLL))
            {
                FileInfo sourceInfo = new FileInfo(unityDLL);
                FileInfo targetInfo = new FileInfo(projectDLL);
                if (sourceInfo.Length == targetInfo.Length)
                    return;
            }

            File.Copy(unityDLL, projectDLL, true);
            // Clearing ReadOnly keeps a later File.Copy with overwrite from being refused on this
            // target.
            File.SetAttributes(projectDLL, File.GetAttributes(projectDLL) & ~FileAttributes.ReadOnly);
            if (!File.Exists(projectDLL))
            {
                Debug.LogWarning(string.Format("Could not copy {0} into the built project. File.Copy() Failed. Place {0} from the redist folder into the output dir manually.", filename));
                return;
            }
        }
    }
}
