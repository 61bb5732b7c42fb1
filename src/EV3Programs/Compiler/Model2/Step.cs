using EV3Programs.Compiler.Model1;
using EV3Programs.Compiler.Subroutines;

namespace EV3Programs.Compiler.Model2 {
}
