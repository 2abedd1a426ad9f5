// Stand-in: declarations of outside code for module1.cs - the Direct3D 11 / DXGI types and the WRL
// ComPtr instances (RenderTargetViewPtr ... DevicePtr) it uses. Structs are layout-free (module1.cs writes
// them by byte offset); enums hold only the members it names, with the SDK's values.

internal struct IDXGIAdapter { }

internal struct ID3D11Device { }

internal struct ID3D11DeviceContext { }

internal struct ID3D11Buffer { }

internal struct ID3D11InputLayout { }

internal struct ID3D11PixelShader { }

internal struct ID3D11VertexShader { }

internal struct ID3D11RasterizerState { }

internal struct ID3D11SamplerState { }

internal struct ID3D11RenderTargetView { }

internal struct ID3D11ShaderResourceView { }

internal struct CD3D11_DEFAULT { }

internal struct CD3D11_RASTERIZER_DESC { }

internal struct CD3D11_SAMPLER_DESC { }

internal struct CD3D11_TEXTURE2D_DESC { }

internal struct CD3D11_SHADER_RESOURCE_VIEW_DESC { }

internal struct CD3D11_RENDER_TARGET_VIEW_DESC { }

/// <summary>ComPtr&lt;ID3D11RenderTargetView&gt;.</summary>
internal struct RenderTargetViewPtr { }

/// <summary>ComPtr&lt;ID3D11ShaderResourceView&gt;.</summary>
internal struct ShaderResourceViewPtr { }

/// <summary>ComPtr&lt;ID3D11RasterizerState&gt;.</summary>
internal struct RasterizerStatePtr { }

/// <summary>ComPtr&lt;ID3D11SamplerState&gt;.</summary>
internal struct SamplerStatePtr { }

/// <summary>ComPtr&lt;ID3D11PixelShader&gt;.</summary>
internal struct PixelShaderPtr { }

/// <summary>ComPtr&lt;ID3D11InputLayout&gt;.</summary>
internal struct InputLayoutPtr { }

/// <summary>ComPtr&lt;ID3D11VertexShader&gt;.</summary>
internal struct VertexShaderPtr { }

/// <summary>ComPtr&lt;ID3D11Buffer&gt;.</summary>
internal struct BufferPtr { }

/// <summary>ComPtr&lt;ID3D11DeviceContext&gt;.</summary>
internal struct DeviceContextPtr { }

/// <summary>ComPtr&lt;ID3D11Device&gt;.</summary>
internal struct DevicePtr { }

/// <summary>
/// This enum and the three after it are empty, while the SDK defines named members for each, so a
/// value of them can only be a cast number here.
/// </summary>
internal enum D3D_DRIVER_TYPE
{
}

internal enum D3D_FEATURE_LEVEL
{
}

internal enum DXGI_FORMAT
{
}

internal enum D3D11_USAGE
{
}

internal enum D3D_SRV_DIMENSION
{
    D3D_SRV_DIMENSION_BUFFER = 1,
    D3D_SRV_DIMENSION_TEXTURE1D = 2,
    D3D_SRV_DIMENSION_TEXTURE1DARRAY = 3,
    D3D_SRV_DIMENSION_TEXTURE2D = 4,
    D3D_SRV_DIMENSION_TEXTURE2DARRAY = 5,
    D3D_SRV_DIMENSION_TEXTURE2DMS = 6,
    D3D_SRV_DIMENSION_TEXTURE2DMSARRAY = 7,
    D3D_SRV_DIMENSION_TEXTURE3D = 8,
    D3D_SRV_DIMENSION_TEXTURECUBE = 9,
    D3D_SRV_DIMENSION_TEXTURECUBEARRAY = 10,
    D3D_SRV_DIMENSION_BUFFEREX = 11
}

internal enum D3D11_RTV_DIMENSION
{
    D3D11_RTV_DIMENSION_BUFFER = 1,
    D3D11_RTV_DIMENSION_TEXTURE1D = 2,
    D3D11_RTV_DIMENSION_TEXTURE1DARRAY = 3,
    D3D11_RTV_DIMENSION_TEXTURE2D = 4,
    D3D11_RTV_DIMENSION_TEXTURE2DARRAY = 5,
    D3D11_RTV_DIMENSION_TEXTURE2DMS = 6,
    D3D11_RTV_DIMENSION_TEXTURE2DMSARRAY = 7,
    D3D11_RTV_DIMENSION_TEXTURE3D = 8
}
