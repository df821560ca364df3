/*
 * Serializable dependency table in which groups of file indices share one list of bundle and file
 * dependencies. DepsForFile yields the dependencies of every group that contains the given file.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BundledAssetDeps
{
    [Serializable]
    public class Dep
    {
        public int bundle;
        public int file;
    }

    [Serializable]
    public class Deps
    {
        public int[] files;
        public Dep[] deps;
    }

    public const int CLIP_BUNDLE = -1;

    public Deps[] depses;

    public IEnumerable<Dep> DepsForFile(int file)
    {
        foreach (var deps in depses) {
            // The binary search assumes each files array is sorted ascending.
            if (Array.BinarySearch(deps.files, file) >= 0) {
                foreach (var dep in deps.deps) {
                    yield return dep;
                }
            }
        }
    }
}
