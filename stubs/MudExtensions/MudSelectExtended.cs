// Stands in for CodeBeam's MudBlazor extensions (MudExtensions), built on MudBlazor, for this project.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace MudExtensions;

/// <summary>
/// A <see cref="MudSelect{T}"/> wrapper. Any other attribute (e.g. Modal, whose default comes from MudBlazor's
/// PopoverOptions, or Class/Style) is passed on to the MudSelect unchanged.
/// </summary>
public class MudSelectExtended<T> : ComponentBase
{
    [Parameter] public T? Value { get; set; }
    [Parameter] public EventCallback<T?> ValueChanged { get; set; }
    [Parameter] public string? Label { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<T>>(0);
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddComponentParameter(2, nameof(MudSelect<T>.Value), Value);
        builder.AddComponentParameter(3, nameof(MudSelect<T>.ValueChanged), ValueChanged);
        builder.AddComponentParameter(4, nameof(MudSelect<T>.Label), Label);
        builder.AddComponentParameter(5, nameof(MudSelect<T>.Dense), Dense);
        builder.AddComponentParameter(6, nameof(MudSelect<T>.Disabled), Disabled);
        builder.AddComponentParameter(8, nameof(MudSelect<T>.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}

/// <summary>A selectable item; renders a <see cref="MudSelectItem{T}"/>.</summary>
public class MudSelectItemExtended<T> : ComponentBase
{
    [Parameter] public T? Value { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelectItem<T>>(0);
        builder.AddComponentParameter(1, nameof(MudSelectItem<T>.Value), Value);
        builder.AddComponentParameter(2, nameof(MudSelectItem<T>.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}

/// <summary>
/// A group of items. Its own header (Text, with Style) is a non-selectable subheader shown only when Text
/// is set; the ChildContent follows as siblings, so a Style on the group never hides its items.
/// </summary>
public class MudSelectItemGroupExtended<T> : ComponentBase
{
    [Parameter] public string? Text { get; set; }
    [Parameter] public bool Sticky { get; set; }
    [Parameter] public string? Style { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Text is not null)
        {
            builder.OpenComponent<MudListSubheader>(0);
            builder.AddComponentParameter(1, nameof(MudListSubheader.Class), Sticky ? "mud-list-subheader-sticky" : null);
            builder.AddComponentParameter(2, nameof(MudListSubheader.Style), Style);
            builder.AddComponentParameter(3, nameof(MudListSubheader.ChildContent), (RenderFragment)(b => b.AddContent(0, Text)));
            builder.CloseComponent();
        }
        builder.AddContent(4, ChildContent);
    }
}

/// <summary>A non-selectable subheader inside the select's list.</summary>
public class MudListSubheaderExtended<T> : ComponentBase
{
    [Parameter] public bool Sticky { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudListSubheader>(0);
        builder.AddComponentParameter(1, nameof(MudListSubheader.Class), Sticky ? "mud-list-subheader-sticky" : null);
        builder.AddComponentParameter(2, nameof(MudListSubheader.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}
