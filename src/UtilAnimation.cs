/*
 * Static helpers for a UI Graphic's opacity: set it at once, or fade to an alpha over a time after
 * a delay, with optional completion.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
    public class UtilAnimation
    {
        public UtilAnimation(){

        }

        public static void fadeSet(Graphic target, float opacity){
        }

        public static void fadeTo(
            Graphic target,
            float alpha,
            float time,
            float delay,
            string oncomplete = null,
            GameObject oncompletetarget = null
        ) {
        }
    }

}
