namespace EtherSPY
{
    /// <summary>
    /// Each kind is stored as the ASCII code of its letter in the header type byte.
    /// </summary>
    public enum emTypes
    {
        EM_SYNCFRAME = 'S',
        EM_RESOLVEFRAME = 'R',
        EM_DATAFRAME = 'D'
    }
    
}
