using System;

/// <summary>
/// Options controlling how a save file is stored and uploaded.
/// </summary>
public class SaveFileOptions : ICloneable
{
    public string customPrefix;
    public bool wantCompress = true;
    public bool wantEncrypt = true;
    public bool wantLocalSave = true;
    public bool allowUpload = true;

    /// <summary>
    /// MemberwiseClone is shallow; all fields here are a string and bools, so the copy shares no
    /// mutable state.
    /// </summary>
    public virtual object Clone()
    {
        return (SaveFileOptions)this.MemberwiseClone();
    }
}
