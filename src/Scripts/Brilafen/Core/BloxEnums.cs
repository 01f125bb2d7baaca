using UnityEngine;

namespace Brilafen
{
    namespace Editor
    {
        public enum EditorTool
        {
            ADD, //maps with the Add button
            REMOVE, //maps with the Remove button
            PEN_ADD, // maps with draw function when in add mode (left click)
            PEN_REMOVE, //maps with draw function when in remove mode (right click)
            UNDO,   //maps with Undo button
            REDO,   //maps with Redo button
            PAINT,  //maps with Paint button
            SELECT,  //maps with Select button
            BRUSH //brush mode
        }

        public enum EditorMode
        {
            COLOR,      //normal mode - adding/removing colors, not prefabs
            PREFAB     //prefab mode - adding/removing prefabs, not colors
        }
    }
}
