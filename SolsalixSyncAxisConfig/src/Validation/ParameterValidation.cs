// ScanHeadDynamicTypeViewModel.cs has a using of this namespace; the validation attributes the
// view models use sit in Solsalix.SyncAxisConfig, so the namespace itself holds nothing.
namespace Solsalix.SyncAxisConfig.Model.ParameterValidation
{
}
