/*
 * Lets objects report whether they use a sprite collection, and force rebuilds.
 */
using UnityEngine;

namespace tk2dRuntime {
    public interface ISpriteCollectionForceBuild {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
    }
}
