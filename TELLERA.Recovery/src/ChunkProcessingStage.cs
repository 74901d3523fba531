namespace TELLERA.Recovery
{
    /// <summary>
    /// Where the import of one archive chunk stands.
    /// </summary>
    public enum ChunkProcessingStage
    {
        New,
        Processed,
        Error
    }
}
