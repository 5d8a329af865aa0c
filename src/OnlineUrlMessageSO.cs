/*
 * URL-type online message whose GenerateJson returns the stored url string as it is, without
 * wrapping it in JSON.
 */
using GameSparks.Core;
using UnityEngine;

public class OnlineUrlMessageSO : OnlineMessagesSO
{
    public string url;

    void Start()
    {
        
    }
    
    void Update()
    {
        
    }

    #region Implementation of abstract methods

    public override string GenerateJson()
    {
        return this.url;
    }

    #endregion
}
