// Stand-in for Unity's UnityEngine.Matrix4x4: stored only, with no entries (cameras copy projection matrices; nothing reads an entry).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
    }
}
