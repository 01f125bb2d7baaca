/*
 * Empty class whose only member is a constructor that does nothing.
 */
using UnityEngine;

namespace Brilafen.Editor
{
    public class EditorProperties
    {

        public EditorProperties()
        {
        }
    }
}
