/*
 * Holds one catalogue product as public, mutable fields: text, category, image and page URLs,
 * specs, attachments, a linked GameObject and a latitude/longitude pair. The constructor copies
 * each argument into its field as is, with no checks, so null or empty values pass through
 * unchanged.
 */
using UnityEngine;

public class cProducto {
	public string product_id;
	public string sku;
	public string name;
	public string short_description;
	public string description;
	public string category;
	public string cat_slug;
	public string url_thumbnail;
	public string url_small_image;
	/// <summary>
	/// The constructor stores the caller's array reference rather than a copy, so later edits to
	/// that array show here.
	/// </summary>
	public string[] url_images;
	public string product_url;
	public string specs;
	/// <summary>
	/// Not set by the constructor, so it stays null until assigned elsewhere.
	/// </summary>
	public GameObject item;
	public adjunto[] adjuntos;
	public float latitud;
	public float longitud;
	/// <summary>
	/// Only the first seven arguments are required. Omitted URLs, specs and attachments stay null,
	/// so readers must null-check them. Location defaults to 0,0.
	/// </summary>
	public cProducto (string product_id, string sku, string name, string short_description, string description, string category, string cat_slug, 
		string url_thumbnail = null, string url_small_image = null, string[] url_images= null, string product_url = null, string specs = null,
		adjunto[] adjuntos = null, float latitud = 0, float longitud = 0) {
		this.product_id = product_id;
		this.sku = sku;
		this.name = name;
		this.short_description = short_description;
		this.description = description;
		this.category = category;
		this.cat_slug = cat_slug;
		this.url_thumbnail = url_thumbnail;
		this.url_small_image = url_small_image;
		this.url_images = url_images;
		this.product_url = product_url;
		this.specs = specs;
		this.adjuntos = adjuntos;
		this.latitud = latitud;
		this.longitud = longitud;
	}
	
}
