/*
 * Holds the injected HttpClient, client factory and NavigationManager for other services. A client
 * with no base address is first given the app's base URI, so relative request paths resolve
 * against the app.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Components;

namespace ELDELIA.Blazor.Components.Services;
public class APIService
{
    public APIService(HttpClient http, IHttpClientFactory httpClientFactory, NavigationManager navigationManager)
    {
        if (http!.BaseAddress is null)
        {
            http!.BaseAddress = new Uri(navigationManager.BaseUri);
        }
        Http = http;
        HttpClientFactory = httpClientFactory;
        NavigationManager = navigationManager;
    }

    public HttpClient Http { get; private set; }
    public IHttpClientFactory HttpClientFactory { get; private set; }
    public NavigationManager NavigationManager { get; private set; }
}
