/*
 * Wraps an SVModule.CSecureVar<T> handle seeded with 0 converted to the given Type, forwarding get
 * and set to it.
 */
using System;
using UnityEngine;

namespace SvWrap
{

    public class SecureValue<T> where T : System.IConvertible
    {
	    SVModule.CSecureVar<T> m_handle;

	    public SecureValue (Type type)
	    {
		    // The boxed result is cast straight to T, so type must be T itself or the cast throws.
		    m_handle = new SVModule.CSecureVar<T> ((T)Convert.ChangeType(0, type));
	    }

	    public T get ()
	    {
		    return m_handle.Get();
	    }

        public bool set (T value)
	    {
		    return m_handle.Set(value);
	    }
    }
}
