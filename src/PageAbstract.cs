/*
 * Base class for page views. It runs Render every frame, calls Init once on the first Show and
 * keeps the stage size and canvas scale from Resize. It raises onPageShowed, onPageHided and
 * onPageChanged when subclasses call ShowComplete, HideComplete and ChangePage. It also wraps
 * iTween scale, move and fade tweens whose completion callbacks go by method name to this page's
 * object, so a subclass can chain steps by passing its own method names. AnimationFadeItem carries
 * arguments from FadeTo to FadeStart.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
    public abstract class PageAbstract : MonoBehaviour
    {

        /// <summary>
        /// The default -1 is what subscribers receive when an event is raised with no argument, as
        /// onPageShowed and onPageHided are.
        /// </summary>
        public delegate void PageAction(int page = -1);
        public event PageAction onPageChanged;
        public event PageAction onPageShowed;
        public event PageAction onPageHided;

        protected bool isInit;
        protected float stageWidth;
        protected float stageHeight;
        protected float scaleFactor;
        protected string pageName = string.Empty;

        public virtual void Init()
        {
        }

        /// <summary>
        /// This Update is private and calls Render each frame while the object is active, so
        /// subclasses override Render instead.
        /// </summary>
        void Update()
        {
            Render();
        }

        public virtual void Render()
        {
        }

        public virtual void Resize(float stageWidth, float stageHeight)
        {

            this.stageWidth = stageWidth;
            this.stageHeight = stageHeight;

            // scaleFactor is read from the nearest Canvas on this object or its parents.
            Canvas canvas = GetComponentInParent<Canvas>();
            scaleFactor = canvas.scaleFactor;
        }

        public virtual void _TransitionComplete()
        {
        }

        public virtual void Show()
        {

            gameObject.SetActive(true);

            // isInit makes Init run once, on the first Show, after the object has been activated.
            if (isInit == false)
            {
                isInit = true;
                Init();
            }

            Debug.Log("intro start " + pageName);

        }

        protected virtual void ShowComplete()
        {
            if (onPageShowed != null)
            {
                onPageShowed();
            }
        }

        public virtual void Hide()
        {
            Debug.Log("outro start " + pageName);
        }

        protected virtual void HideComplete()
        {
            // The object is deactivated before onPageHided is raised, so handlers see the page
            // already inactive.
            gameObject.SetActive(false);
            if (onPageHided != null)
            {
                onPageHided();
            }
        }

        protected void ChangePage(int page)
        {
            if (onPageChanged != null)
            {
                onPageChanged(page);
            }
        }

        public void ScaleInit(GameObject target, float scale)
        {
            // z stays 1, so only width and height change.
            Vector3 scaleVec = new Vector3(scale, scale, 1);
            target.transform.localScale = scaleVec;
        }

        public void ScaleTo(GameObject target, float scale, float time, float delay, string oncomplete = "")
        {
            iTween.ScaleTo(target, iTween.Hash(
                "x", scale,
                "y", scale,
                "time", time,
                "delay", delay,
                "oncomplete", oncomplete,
                "oncompletetarget", gameObject
            ));
        }

        public void MoveInit(GameObject target, float x, float y)
        {
            // Offsets the current world position rather than setting it. MoveInit(obj, 0, -50)
            // followed by MoveBy(obj, 0, 50, ...) slides the object back to where it started.
            Vector3 posVec = new Vector3(target.transform.position.x + x, target.transform.position.y + y, target.transform.position.z);
            target.transform.position = posVec;
        }

        public void MoveBy(GameObject target, float x, float y, float time, float delay, string oncomplete = "")
        {
            iTween.MoveBy(target, iTween.Hash(
                "x", x,
                "y", y,
                "time", time,
                "delay", delay,
                "oncomplete", oncomplete,
                "oncompletetarget", gameObject
            ));
        }

        public void FadeInit(GameObject target, float alpha)
        {
            Graphic[] graphics = target.GetComponentsInChildren<Graphic>();
            foreach (Graphic graphic in graphics)
            {
                graphic.canvasRenderer.SetAlpha(alpha);
            }
        }

        public void FadeTo(GameObject target, float alpha, float time, float delay = 0f, string oncomplete = "")
        {

            // Only the first graphic's tween carries oncomplete, so the callback is sent once
            // rather than once per graphic. With no Graphic under target, no tween starts and the
            // callback is never sent.
            bool isFirst = true;

            Graphic[] graphics = target.GetComponentsInChildren<Graphic>();
            foreach (Graphic graphic in graphics)
            {
                // onstart hands an AnimationFadeItem to FadeStart on this page, so each graphic's
                // fade begins after delay.
                iTween.FadeTo(graphic.gameObject, iTween.Hash(
                    "alpha", alpha,
                    "time", time,
                    "delay", delay,
                    "onstart", "FadeStart",
                    "onstarttarget", gameObject,
                        "onstartparams", new AnimationFadeItem(graphic, alpha, time),
                    "oncomplete", isFirst == true ? oncomplete : string.Empty,
                    "oncompletetarget", gameObject
                ));
                isFirst = false;
            }

        }

        public void FadeStart(AnimationFadeItem item)
        {
            // CrossFadeAlpha fades the graphic's canvas renderer over the same time as the tween
            // and follows Time.timeScale.
            item.g.CrossFadeAlpha(item.alpha, item.time, false);
        }

    }

    public class AnimationFadeItem
    {

        public Graphic g;
        public float alpha;
        public float time;

        public AnimationFadeItem(Graphic g, float alpha, float time)
        {

            this.g = g;
            this.alpha = alpha;
            this.time = time;

        }

    }

}
