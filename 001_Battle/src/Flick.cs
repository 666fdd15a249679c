/*
 * Turns a press and release on this UI element into left or right flick events, tinting the image
 * while it is pressed. OnPointerDown records the press position and resets state. Each frame,
 * Update flags the gesture once the mouse is more than LimitLenge away from that position.
 * OnPointerUp then picks an event based on that flag and the release's horizontal delta; isEnable
 * gates both pointer handlers.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using System;
 
    public class FlicController : Singleton<FlicController>, IPointerDownHandler, IPointerUpHandler
    {
        //フリック
        public bool isEnable = true;
        /// <summary>
        /// Minimum horizontal delta at release for a flick, once the pointer has travelled far
        /// enough.
        /// </summary>
        public float LimitFlick = 35;
        /// <summary>
        /// Distance from the press position beyond which the gesture counts as movement rather than
        /// a tap.
        /// </summary>
        public float LimitLenge = 20;
        bool isLengeOver = false;
        public Color32 NormalColor = new Color32(255,255,255,255);
        public Color32 PressColor = new Color32(200,200,200,255);
        private Vector3 MousePos;
        public Animator anim;
 
        [Serializable]
        public class Flick : UnityEngine.Events.UnityEvent
        {
        }
 
        public Flick OnFlickRight;
        public Flick OnFlickLeft;

        /// <summary>
        /// Set on the first release, so each press produces at most one event.
        /// </summary>
        bool isFlic = false;
        public  Image image;
 
        public void OnPointerDown(PointerEventData data)
        {
            if(!this.isEnable)return;
            this.SetPressColor();
            this.MousePos = (Vector3) data.position;
            this.isLengeOver = false; 
            this.isFlic = false;
        }
 
        public void OnPointerUp(PointerEventData data)
        {
            if(!this.isEnable || this.isFlic)return;

            this.isFlic = true;
            // A release without movement past LimitLenge raises OnFlickLeft.
            if (!this.isLengeOver)
            {
                this.OnFlickLeft.Invoke();
            }
            else if (data.delta.x > this.LimitFlick)
            {
                // Example with LimitFlick 35: delta.x 50 raises right and -50 raises left. A
                // delta.x of 10 raises neither, but the colour is still restored.
                this.OnFlickRight.Invoke();
            }
            else if (data.delta.x < -this.LimitFlick)
            {
                this.OnFlickLeft.Invoke();
            }
            this.SetNormalColor();
        }

        /// <summary>
        /// Compares Input.mousePosition with the recorded press position; once past LimitLenge, the
        /// flag stays set until the next press.
        /// </summary>
        void Update()
        {
            if (this.isLengeOver)
            {
                this.SetNormalColor();
            }
            else if(LimitLenge < Vector3.Distance(Input.mousePosition,this.MousePos))
            {
                this.SetNormalColor();
                this.isLengeOver = true;
            }

            
        }
 
        private void SetNormalColor(){
            if(this.image==null){
                return;
            }
            this.image.color = this.NormalColor;
        }
        private void SetPressColor(){
            if(this.image==null){
                return;
            }
            this.image.color = this.PressColor;
        }
    }
