using BlockDefs;

/// <summary>
/// Named access to the block definitions of the catalogue. Every member returns the very instance
/// held by BlockDefs.BlockDefs, so callers can compare definitions by reference.
/// Lazily created singleton, so it can be used from static initialisers; this getter has no
/// locking.
/// </summary>
public class BlockDefShortcuts
{
    private static BlockDefShortcuts instance;

    private readonly BlockDefs.BlockDefs blockDefinitions = new BlockDefs.BlockDefs();

    private BlockDefShortcuts()
    {
    }

    public static BlockDefShortcuts Instance
    {
        get
        {
            return instance ?? (instance = new BlockDefShortcuts());
        }
    }

    /// <summary>
    /// The catalogue, for its menus and block type lists.
    /// </summary>
    public BlockDefs.BlockDefs BlockDefinitions
    {
        get { return blockDefinitions; }
    }

    public IBlockDefinition Start
    {
        get { return BlockDefs.BlockDefs.b_Start; }
    }

    public IBlockDefinition Wait
    {
        get { return BlockDefs.BlockDefs.b_Wait; }
    }

    public IBlockDefinition Loop
    {
        get { return BlockDefs.BlockDefs.b_Loop; }
    }

    public IBlockDefinition Switch
    {
        get { return BlockDefs.BlockDefs.b_Switch; }
    }

    // The action blocks by their place in BlockDefs.ACTION_BLOCK_TYPES.

    public IBlockDefinition MediumMotor
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[0]; }
    }

    public IBlockDefinition LargeMotor
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[1]; }
    }

    public IBlockDefinition MoveSteering
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[2]; }
    }

    public IBlockDefinition TankSteering
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[3]; }
    }

    public IBlockDefinition Display
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[4]; }
    }

    public IBlockDefinition Sound
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[5]; }
    }

    public IBlockDefinition LED
    {
        get { return BlockDefs.BlockDefs.ACTION_BLOCK_TYPES[6]; }
    }
}
