/*
 * Turns a sustained gaze into a button click: OnEnter starts a timer that Update advances every
 * frame while filling GazingImage. Once the timer passes clickTime, the Button's onClick fires.
 * OnExit cancels the gaze and resets the fill.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dentist
{
    public class UIButton : AntiSmoke.UIComponent
    {
        /// <summary>
        /// Seconds of gazing needed before a click; GazingImage's fill is the elapsed fraction of
        /// it.
        /// </summary>
        public float clickTime = 1;
        public Image GazingImage;

        private Button _button;
        private bool _isGazing;
        private float _timer;

        private void Awake()
        {
            // Needs a Button on the same GameObject, or Update fails when it invokes onClick.
            _button = GetComponent<Button>();
        }

        void Start()
        {
            if (GazingImage)
            {
                GazingImage.fillAmount = 0;
            }
        }

        private void Update()
        {
            if (_isGazing)
            {
                _timer += Time.deltaTime;

                if (GazingImage)
                {
                    GazingImage.fillAmount = _timer / clickTime;
                }
                
                if (_timer > clickTime)
                {
                    // Cleared before invoking, so a single gaze produces one click; another needs
                    // a fresh OnEnter.
                    _isGazing = false;
                    _button.onClick.Invoke();
                }
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _isGazing = true;
            _timer = 0;
            if (GazingImage)
            {
                GazingImage.fillAmount = _timer / clickTime;
            }
        }

        public override void OnStay()
        {
            base.OnStay();
        }

        public override void OnExit()
        {
            base.OnExit();
            _isGazing = false;
            _timer = 0;
            if (GazingImage)
            {
                GazingImage.fillAmount = _timer / clickTime;
            }
        }
    }
}
