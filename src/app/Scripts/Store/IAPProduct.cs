/*
 * Holds an IAP product id with a numeric value, and parse turns a JSON response into the product
 * list sorted by value ascending; for example, values 100, 20, 50 become 20, 50, 100.
 */
using System;
using System.Collections.Generic;
using QuaroNor.Parse;
using Pathfinding.Serialization.JsonFx;

public class IAPProduct
{
    public string productId;
    public int value;

    public IAPProduct()
    {
    }

    public IAPProduct(string id, int value)
    {
        this.productId = id;
        this.value = value;
    }

    internal static List<IAPProduct> parse(string jsonData)
    {
        IAPProductResponse resp = JsonReader.Deserialize<IAPProductResponse>(jsonData);
        resp.result.Sort((a, b) =>
        {
            return a.value.CompareTo(b.value);
        });
        return resp.result;
    }
}
