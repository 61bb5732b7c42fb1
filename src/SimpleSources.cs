using EV3Programs.Representation;
using EV3Programs.Common;
