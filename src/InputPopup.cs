/*
 * A message popup with an array of input fields that the caller configures through Param. OnBuild
 * hides and then re-shows each field and clears it. It then attaches the per-index update and
 * end-edit listeners, applies default text, limits and placeholders, and can tie the OK button to
 * every field having text. OK clicks go through the caller's validator, and the back action runs
 * the caller's back listener. OnClose removes the runtime listeners so a later build starts fresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Mina.Wrapper;
using Ext.String;

namespace Quaretra
{
    public class InputPopup : MessagePopup
    {
        /// <summary>
        /// Reads and writes message string slot 1 of the base MessagePopup.
        /// </summary>
        public string VerifyString
        {
            get
            {
                return GetMessageString(1);
            }
            set
            {
                SetMessageString(1, value);
            }
        }

        [SerializeField]
        protected RectTransform inputBase;

        [SerializeField]
        InputField[] input;

        public InputField Input
        {
            get { return GetInputField(0); }
        }
        public string InputString
        {
            get { return GetInputString(0); }
            set { SetInputString(0, value); }
        }

        public int InputCount
        {
            // Zero when no field array is assigned.
            get { return input != null ? input.Length : 0; }
        }

        public class Param : MessagePopup.Param
        {
            public bool isAutoDisableIfEmpty;
            public DefaultInput[] defaultInputValues;
            /// <summary>
            /// Update and end-edit listeners pair with fields by array index. Null entries, and
            /// indices past the last field, are skipped.
            /// </summary>
            public Action<InputPopup, string>[] updateListeners;
            public Action<InputPopup, string>[] endEditListeners;
            /// <summary>
            /// Consulted only for OK clicks; its result is returned from OnClickOverride.
            /// </summary>
            public Func<InputPopup, bool> validCheckListener;
            public Action<InputPopup> onClikedBackListener;
        }
        public struct DefaultInput
        {
            public int characterLimit;
            public string text;
            public string placeHolder;
        }

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            // Every field is hidden first; the loop below then re-activates and empties each
            // non-null one.
            ClearInputFields();

            for (int i = 0; i < input.Length; i++)
            {
                InputField inputAlias = GetInputField(i);
                if (inputAlias == null)
                {
                    continue;
                }

                inputAlias.text = string.Empty;
                inputAlias.gameObject.SetActive(true);


                if (p.isAutoDisableIfEmpty)
                {
                    inputAlias.onValueChanged.AddListener(OnCheckEmpty);
                }
            }

            if (p.updateListeners != null)
            {
                for (int i = 0; i < p.updateListeners.Length; i++)
                {
                    // Copying into a loop-local variable gives each lambda its own listener
                    // instead of sharing one loop value.
                    var listner = p.updateListeners[i];
                    if (listner == null)
                    {
                        continue;
                    }

                    InputField inputAlias = GetInputField(i);
                    if (inputAlias == null)
                    {
                        continue;
                    }

                    inputAlias.onValueChanged.AddListener((str) => {
                        listner(this, str);
                    });
                }
            }


            if (p.endEditListeners != null)
            {
                for (int i = 0; i < p.endEditListeners.Length; i++)
                {
                    var listener = p.endEditListeners[i];
                    if (listener == null)
                    {
                        continue;
                    }

                    InputField inputAlias = GetInputField(i);
                    if (inputAlias == null)
                    {
                        continue;
                    }

                    inputAlias.onEndEdit.AddListener((str) => {
                        listener(this, str);
                    });
                }
            }

            if (p.defaultInputValues != null)
            {
                Text placeholder = null;
                for (int i = 0; i < p.defaultInputValues.Length; i++)
                {
                    InputField inputAlias = GetInputField(i);
                    if (inputAlias == null)
                    {
                        continue;
                    }

                    var d = p.defaultInputValues[i];
                    inputAlias.characterLimit = d.characterLimit;
                    inputAlias.text = d.text;
                    // The placeholder changes only when a value is given and the field's
                    // placeholder graphic is a Text; other graphics keep their content.
                    if (d.placeHolder != null && inputAlias.placeholder != null && inputAlias.placeholder is Text)
                    {
                        placeholder = inputAlias.placeholder as Text;
                        placeholder.text = d.placeHolder;
                    }
                }
            }

            // Sets the OK button for the default texts just written, before the user types
            // anything.
            if (p.isAutoDisableIfEmpty)
            {
                OnCheckEmpty();
            }
        }

        /// <summary>
        /// Any non-OK click returns true. An OK click returns the validator's answer, or true when
        /// no validator is set.
        /// </summary>
        protected override bool OnClickOverride(GameObject go)
        {
            var status = true;
            if (retBuffer.isOk)
            {
                var p = (Param)paramBuffer;
                
                if (p.validCheckListener != null)
                {
                    status = p.validCheckListener(this);
                }
            }

            return status;
        }

        protected override void OnClose()
        {
            base.OnClose();

            var p = (Param)paramBuffer;
            for (int i = 0; i < input.Length; i++)
            {
                InputField inputAlias = GetInputField(i);
                if (inputAlias == null)
                {
                    continue;
                }

                // OnBuild adds listeners on every build; without this removal, a reused popup
                // would also fire the listeners from earlier builds.
                inputAlias.onValueChanged.RemoveAllListeners();
                inputAlias.onEndEdit.RemoveAllListeners();
            }
        }

        public override void OnBack()
        {
            // The caller's back listener runs before the base back handling.
            OnClickBack();
            base.OnBack();
        }

        public InputField GetInputField(int index)
        {
            if (input != null)
            {
                if (0 <= index && index < input.Length)
                {
                    return input[index];
                }
            }
            return null;
        }

        public string GetInputString(int index)
        {
            if (input != null)
            {
                if (0 <= index && index < input.Length)
                {
                    // Unity's object truth test fails for a null or destroyed field, and that case
                    // returns string.Empty.
                    if (input[index])
                    {
                        return input[index].text;
                    }
                }
            }
            return string.Empty;
        }

        public void SetInputString(int index, string value)
        {
            if (input != null)
            {
                if (0 <= index && index < input.Length)
                {
                    if (input[index])
                    {
                        input[index].text = value;
                    }
                }
            }
        }

        public void ClearInputFields()
        {
            if (input != null)
            {
                for (int i = 0; i < input.Length; ++i)
                {
                    InputField ip = input[i];
                    if (ip != null)
                    {
                        ip.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void OnClickBack()
        {
            var p = (Param)paramBuffer;

            if (p.onClikedBackListener != null)
            {
                p.onClikedBackListener(this);
            }
        }

        /// <summary>
        /// The string parameter lets this serve directly as an onValueChanged handler and also be
        /// called with no argument; the passed text is ignored. OK is enabled only when every
        /// non-null field has text. For example, two fields with one left empty disable it, and an
        /// array with no fields enables it.
        /// </summary>
        protected virtual void OnCheckEmpty(string text = "")
        {
            bool isEnable = true;
            for (int i = 0; i < input.Length; i++)
            {
                InputField inputAlias = GetInputField(i);
                if (inputAlias == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(inputAlias.text))
                {
                    isEnable = false;
                    break;
                }
            }
            BtnOkEnable = isEnable;
        }
    }
}
