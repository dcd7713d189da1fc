/*
 * Holds the keyboard settings that are exchanged with the native Cmp interop layer. It keeps a bit
 * set of KeyboardStates flags plus separate fields for capitalization mode, keyboard type,
 * return-key text and input rectangle. The internal constructor unpacks a native state through
 * range-checked conversion helpers, and ToCmpStruct packs the current values back into a
 * CMP_KEYBOARD_STATE. The public setters keep the flag bits in step with the separate fields, so a
 * field and its flag change together. Conversions in both directions cast enums by integer value
 * once Enum.IsDefined confirms the target enum declares it, and fall back to a fixed member
 * otherwise.
 */
using System;
using Obrotro.Cmp.Interop;
using System.Windows;

namespace Obrotro.Cmp
{
    public class KeyboardState
    {
        /// <summary>
        /// The raw bit set copied to and from the native short. It holds both settings bits and
        /// status bits such as keyboard visibility, which only the interop constructor or Clone can
        /// set.
        /// </summary>
        private KeyboardStates flags;
        private KeyboardAutoCapitalization autoCapMode;
        private KeyboardType keyboardType = KeyboardType.Standard;
        private Rect? inputRect = null;
        private KeyboardReturnKey returnKeyText = KeyboardReturnKey.Default;

        //
        // Summary:
        //     Initializes a new instance of the Obrotro.Cmp.KeyboardState class.
        public KeyboardState()
        {
        }

        /// <summary>
        /// Unpacks a native state. The capitalization and return-key values are read only when
        /// their flag bit is set; otherwise autoCapMode keeps its enum default and returnKeyText
        /// stays Default. The keyboard type is always converted, and an unrecognised native value
        /// becomes Unknown, which the public setter cannot assign.
        /// </summary>
        internal KeyboardState(CMP_KEYBOARD_TYPE kybdType, short kybdFlags, CMP_KEYBOARD_AUTOCAPS kybdAutoCaps, CMP_KEYBOARD_RETURNKEY kybdReturnKey)
        {
            // The short is cast straight to the flags enum, so bits without a named member are
            // kept and written back unchanged by ToCmpStruct.
            this.flags = (KeyboardStates)kybdFlags;
            if (IsKeyboardFlagSet(this.flags, KeyboardStates.UseAutoCapitalization))
            {
                this.autoCapMode = CmpToLocalAutoCaps(kybdAutoCaps, true);
            }

            if (IsKeyboardFlagSet(this.flags, KeyboardStates.UseNonDefaultReturnKeyText))
            {
                this.returnKeyText = CmpToLocalReturnKeyText(kybdReturnKey, true);
            }

            this.keyboardType = CmpToLocalKeyboardType(kybdType);
        }

        //
        // Summary:
        //     Provides a copy of the Obrotro.Cmp.KeyboardState object.
        //
        // Returns:
        //     A Obrotro.Cmp.KeyboardState object containing the same information as the current instance.
        public KeyboardState Clone()
        {
            // Rect? is a value type, so the clone gets its own copy of the rectangle. Every field
            // is copied, including status bits the public setters cannot touch.
            KeyboardState clone = new KeyboardState();
            clone.flags = this.flags;
            clone.autoCapMode = this.autoCapMode;
            clone.keyboardType = this.keyboardType;
            clone.inputRect = this.inputRect;
            clone.returnKeyText = this.returnKeyText;
            return clone;
        }

        //
        // Summary:
        //     Gets or sets whether auto-correction is enabled.
        public bool AutoCorrectEnabled
        {
            get { return IsKeyboardFlagSet(this.flags, KeyboardStates.UseAutoCorrect); }
            // Only the UseAutoCorrect bit changes. With UseAutoCorrect and UseExtendedKeyboard
            // both set, assigning false leaves UseExtendedKeyboard set.
            set
            {
                if (value)
                {
                    this.flags |= KeyboardStates.UseAutoCorrect;
                }
                else
                {
                    this.flags &= ~KeyboardStates.UseAutoCorrect;
                }
            }
        }

        //
        // Summary:
        //     Gets or sets the automatic capitalization mode.
        public KeyboardAutoCapitalization AutoCapitalizationMode
        {
            get { return this.autoCapMode; }
            set
            {
                // The field and its flag change only when the value is new. Any mode other than
                // None sets UseAutoCapitalization, and None clears it.
                if (this.autoCapMode != value)
                {
                    this.autoCapMode = value;
                    if (value != KeyboardAutoCapitalization.None)
                    {
                        this.flags |= KeyboardStates.UseAutoCapitalization;
                    }
                    else
                    {
                        this.flags &= ~KeyboardStates.UseAutoCapitalization;
                    }
                }
            }
        }

        //
        // Summary:
        //     Gets or sets whether the extended keyboard layout is enabled.
        public bool ExtendedKeyboardEnabled
        {
            get { return IsKeyboardFlagSet(this.flags, KeyboardStates.UseExtendedKeyboard); }
            set
            {
                if (value)
                {
                    this.flags |= KeyboardStates.UseExtendedKeyboard;
                }
                else
                {
                    this.flags &= ~KeyboardStates.UseExtendedKeyboard;
                }
            }
        }

        //
        // Summary:
        //     If the keyboard state is shown or becomes shown, this indicates the type requested.
        public KeyboardType KeyboardType
        {
            get { return this.keyboardType; }
            set
            {
                // Unknown and Physical are ignored as new values, so they can only arrive through
                // the interop constructor.
                if (value != KeyboardType.Unknown && value != KeyboardType.Physical && this.keyboardType != value)
                {
                    this.keyboardType = value;
                }
            }
        }

        //
        // Summary:
        //     Gets or sets the rectangle occupied by the input control.
        public Rect? InputControlRect
        {
            get { return this.inputRect; }
            set
            {
                // Null clears InputBoundingRectDefined, so the native side can tell that the
                // all-zero rectangle sent by LocalToCmpRect is not a real bound.
                if (this.inputRect != value)
                {
                    this.inputRect = value;
                    if (this.inputRect != null)
                    {
                        this.flags |= KeyboardStates.InputBoundingRectDefined;
                    }
                    else
                    {
                        this.flags &= ~KeyboardStates.InputBoundingRectDefined;
                    }
                }
            }
        }

        //
        // Summary:
        //     Gets whether the on-screen keyboard is visible.
        public bool OnScreenKeyboardVisible
        {
            // No setter in this class touches this bit, so it reflects only what the native state
            // reported or what Clone copied.
            get { return IsKeyboardFlagSet(this.flags, KeyboardStates.OnScreenKeyboardVisible); }
        }

        //
        // Summary:
        //     Gets whether a physical keyboard is in use.
        public bool PhysicalKeyboardInUse
        {
            get { return IsKeyboardFlagSet(this.flags, KeyboardStates.PhysicalKeyboardInUse); }
        }

        //
        // Summary:
        //     Gets or sets the keyboard return key description.
        public KeyboardReturnKey ReturnKeyText
        {
            get { return this.returnKeyText; }
            set
            {
                // Unknown is refused, so that value can only come from an unrecognised native code
                // in the interop constructor. Default clears UseNonDefaultReturnKeyText and any
                // other value sets it, matching the constructor, which reads the native key only
                // when that bit is set.
                if (value != KeyboardReturnKey.Unknown && this.returnKeyText != value)
                {
                    this.returnKeyText = value;
                    if (this.returnKeyText == KeyboardReturnKey.Default)
                    {
                        this.flags &= ~KeyboardStates.UseNonDefaultReturnKeyText;
                    }
                    else
                    {
                        this.flags |= KeyboardStates.UseNonDefaultReturnKeyText;
                    }
                }
            }
        }

        /// <summary>
        /// Reads through the public getters rather than the fields, then writes the flags last as
        /// raw bits, status bits included.
        /// </summary>
        internal CMP_KEYBOARD_STATE ToCmpStruct()
        {
            CMP_KEYBOARD_STATE result = new CMP_KEYBOARD_STATE();
            result.KybdAutoCaps = LocalToCmpAutoCaps(this.AutoCapitalizationMode);
            result.KybdType = LocalToCmpKeyboardType(this.KeyboardType);
            result.KybdReturnKey = LocalToCmpKeyboardReturnKey(this.ReturnKeyText);
            result.EditFieldRect = LocalToCmpRect(this.InputControlRect);
            result.KybdFlags = (short)this.flags;
            return result;
        }

        /// <summary>
        /// Requires every bit of flag to be present. A combined mask with one bit missing gives
        /// false, and a zero-valued flag always gives true.
        /// </summary>
        internal static bool IsKeyboardFlagSet(KeyboardStates flags, KeyboardStates flag)
        {
            return (flags & flag) == flag;
        }

        private static KeyboardAutoCapitalization CmpToLocalAutoCaps(CMP_KEYBOARD_AUTOCAPS mode, bool enabled)
        {
            KeyboardAutoCapitalization result;
            if (enabled)
            {
                // Enum.IsDefined checks the integer value, so a native mode passes only if the
                // local enum declares that same number.
                if (Enum.IsDefined(typeof(KeyboardAutoCapitalization), (int)mode))
                {
                    result = (KeyboardAutoCapitalization)mode;
                }
                else
                {
                    result = KeyboardAutoCapitalization.None;
                }
            }
            else
            {
                result = KeyboardAutoCapitalization.None;
            }

            return result;
        }

        private static KeyboardReturnKey CmpToLocalReturnKeyText(CMP_KEYBOARD_RETURNKEY mode, bool enabled)
        {
            KeyboardReturnKey result;
            if (enabled)
            {
                if (Enum.IsDefined(typeof(KeyboardReturnKey), (int)mode))
                {
                    result = (KeyboardReturnKey)mode;
                }
                else
                {
                    // An undefined native key becomes Unknown rather than Default, and ToCmpStruct
                    // later sends Unknown back as the native default.
                    result = KeyboardReturnKey.Unknown;
                }
            }
            else
            {
                result = KeyboardReturnKey.Default;
            }

            return result;
        }

        private static KeyboardType CmpToLocalKeyboardType(CMP_KEYBOARD_TYPE type)
        {
            KeyboardType result;
            if (Enum.IsDefined(typeof(KeyboardType), (int)type))
            {
                result = (KeyboardType)type;
            }
            else
            {
                result = KeyboardType.Unknown;
            }

            return result;
        }

        private static CMP_KEYBOARD_AUTOCAPS LocalToCmpAutoCaps(KeyboardAutoCapitalization mode)
        {
            CMP_KEYBOARD_AUTOCAPS type;
            if (mode == KeyboardAutoCapitalization.None)
            {
                type = CMP_KEYBOARD_AUTOCAPS.CMP_KYBD_AUTO_CAPITAL_WORDS;
            }
            else if (Enum.IsDefined(typeof(CMP_KEYBOARD_AUTOCAPS), (int)mode))
            {
                type = (CMP_KEYBOARD_AUTOCAPS)mode;
            }
            else
            {
                type = CMP_KEYBOARD_AUTOCAPS.CMP_KYBD_AUTO_CAPITAL_SENTENCES;
            }
            return type;
        }

        private static CMP_KEYBOARD_TYPE LocalToCmpKeyboardType(KeyboardType type)
        {
            CMP_KEYBOARD_TYPE cmpType;
            // Any local type whose number the native enum does not declare is sent as the native
            // standard type.
            if (Enum.IsDefined(typeof(CMP_KEYBOARD_TYPE), (int)type))
            {
                cmpType = (CMP_KEYBOARD_TYPE)type;
            }
            else
            {
                cmpType = CMP_KEYBOARD_TYPE.CMP_KYBD_TYPE_STANDARD;
            }

            return cmpType;
        }

        private static CMP_DISPLAY_RECT LocalToCmpRect(Rect? rect)
        {
            // Each double edge is cast to int, which truncates toward zero: a Left of 10.7 becomes
            // 10 and a Right of -0.5 becomes 0.
            if (rect.HasValue)
            {
                CMP_DISPLAY_RECT cmpRect = new CMP_DISPLAY_RECT();
                cmpRect.Left = (int) rect.Value.Left;
                cmpRect.Top = (int) rect.Value.Top;
                cmpRect.Bottom = (int) rect.Value.Bottom;
                cmpRect.Right = (int) rect.Value.Right;
                return cmpRect;
            }
            else
            {
                CMP_DISPLAY_RECT cmpRect = new CMP_DISPLAY_RECT();
                cmpRect.Left = 0;
                cmpRect.Top = 0;
                cmpRect.Bottom = 0;
                cmpRect.Right = 0;
                return cmpRect;
            }
        }

        private static CMP_KEYBOARD_RETURNKEY LocalToCmpKeyboardReturnKey(KeyboardReturnKey keyText)
        {
            CMP_KEYBOARD_RETURNKEY localkeyText;
            // Unknown is mapped to the native default before the range check, so it is never
            // passed through even if the native enum declares its number.
            if (keyText == KeyboardReturnKey.Unknown)
            {
                localkeyText = CMP_KEYBOARD_RETURNKEY.CMP_KYBD_RETURN_KEY_DEFAULT;
            }
            else if (Enum.IsDefined(typeof(CMP_KEYBOARD_RETURNKEY), (int)keyText))
            {
                localkeyText = (CMP_KEYBOARD_RETURNKEY)keyText;
            }
            else
            {
                localkeyText = CMP_KEYBOARD_RETURNKEY.CMP_KYBD_RETURN_KEY_DEFAULT;
            }

            return localkeyText;
        }
    }
}
