/*
 * Names three value formats; String is listed first, so it is the default.
 */
namespace Model {
    public enum ParameterFormat {
        String,
        Integer,
        Boolean
    }
}
