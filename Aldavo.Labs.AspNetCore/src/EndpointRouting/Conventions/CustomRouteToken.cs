using Microsoft.AspNetCore.Mvc.ApplicationModels;

namespace Aldavo.Labs.AspNetCore.EndpointRouting.Conventions;

/// <summary>
/// Replaces the [tokenName] token in the attribute routes of each controller and of its actions with
/// the value computed for that controller.
/// </summary>
public class CustomRouteToken : IApplicationModelConvention {
    private readonly string _token;
    private readonly Func<ControllerModel, string> _value;

    public CustomRouteToken(string tokenName, Func<ControllerModel, string> value) {
        _token = $"[{tokenName}]";
        _value = value;
    }

    public void Apply(ApplicationModel application) {
        foreach (var controller in application.Controllers) {
            var value = _value(controller);
            var routes = controller.Selectors
                .Concat(controller.Actions.SelectMany(action => action.Selectors))
                .Select(selector => selector.AttributeRouteModel)
                .OfType<AttributeRouteModel>();

            foreach (var route in routes) {
                route.Template = route.Template?.Replace(_token, value);
            }
        }
    }
}
