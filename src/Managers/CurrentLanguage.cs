/*
 * Resolves the display names of block, block-mode and parameter definitions in the active locale
 * by passing each one BuildConfigurationManager's current LocalizationHelper.
 */
using BlockDefs;

namespace Managers
{
    public static class CurrentLanguage
    {
        public static string GetBlockName(IBlockDefinition blockDefinition)
        {
            // Reads the helper on every call, so results follow the latest locale change.
            return blockDefinition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper);
        }

        public static string GetBlockModeName(IBlockModeDefinition blockModeDefinition)
        {
            return blockModeDefinition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper);
        }

        public static string GetParameterName(IParameterDefinition parameterDefinition)
        {
            return parameterDefinition.DisplayName(BuildConfigurationManager.Instance.LocalizationHelper);
        }
    }
}
