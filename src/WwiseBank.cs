/*
 * Loads a Wwise sound bank from an in-memory byte array and unloads it again; Initialize pins the
 * array so its address stays valid for the sound engine until Terminate frees it.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

class WwiseBank
{
    uint m_bankID;
    GCHandle m_handle;
    IntPtr m_pointer;
    uint m_size;

    public WwiseBank()
    {
    }

    public bool Initialize(byte[] bytes)
    {
        try
        {
            // create a pinned reference to the bank file
            m_handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

            // save the pinned address so that we can unload later
            m_pointer = m_handle.AddrOfPinnedObject();
            m_size = (uint)bytes.Length;
        }
        catch
        {
            return false;
        }

        return AkSoundEngine.LoadBank(m_pointer, m_size, out m_bankID) == AKRESULT.AK_Success;
    }

    public void Terminate()
    {
        // Only a pinned bank is unloaded; the fields are reset so a second Terminate does nothing.
        if (m_pointer != IntPtr.Zero)
        {
            AkSoundEngine.UnloadBank(m_bankID, m_pointer);
            if (m_handle.IsAllocated)
            {
                m_handle.Free();
            }
        }
        m_pointer = IntPtr.Zero;
        m_size = 0;
        m_bankID = 0;
    }
}
