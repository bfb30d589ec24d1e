// page.cpp - part of the stand-in for the vendor's IGPDF19nu.dll (see igpdf.h):
// pages of a document (qpdf) and their rendering (poppler-cpp).
#include "igpdf.h"
#include <qpdf/QPDFPageObjectHelper.hh>
#include <qpdf/QPDFWriter.hh>
#include <qpdf/Buffer.hh>
#include <poppler/cpp/poppler-document.h>
#include <poppler/cpp/poppler-page.h>
#include <poppler/cpp/poppler-page-renderer.h>
#include <algorithm>
#include <cmath>
#include <cstring>

static bool ig_page_ok(PageHandle* p)
{
	return p && p->doc && p->doc->qpdf && p->page.isDictionary();
}

// Normalized [x0 y0 x1 y1] of a box array; false when it is not a rectangle.
static bool ig_box(QPDFObjectHandle box, QPDFObjectHandle::Rectangle& r)
{
	if (!box.isRectangle())
		return false;
	QPDFObjectHandle::Rectangle b = box.getArrayAsRectangle();
	r = QPDFObjectHandle::Rectangle(std::min(b.llx, b.urx), std::min(b.lly, b.ury), std::max(b.llx, b.urx), std::max(b.lly, b.ury));
	return true;
}

static QPDFObjectHandle::Rectangle ig_media_box(PageHandle* p)
{
	QPDFObjectHandle::Rectangle r(0, 0, 612, 792); // default when /MediaBox is missing
	ig_box(QPDFPageObjectHelper(p->page).getAttribute("/MediaBox", false), r);
	return r;
}

static QPDFObjectHandle::Rectangle ig_crop_box(PageHandle* p)
{
	QPDFObjectHandle::Rectangle m = ig_media_box(p), c;
	if (!ig_box(QPDFPageObjectHelper(p->page).getAttribute("/CropBox", false), c))
		return m;
	c = QPDFObjectHandle::Rectangle(std::max(c.llx, m.llx), std::max(c.lly, m.lly), std::min(c.urx, m.urx), std::min(c.ury, m.ury));
	if (c.urx <= c.llx || c.ury <= c.lly)
		return m;
	return c;
}

static int ig_rotation(PageHandle* p)
{
	QPDFObjectHandle r = QPDFPageObjectHelper(p->page).getAttribute("/Rotate", false);
	int deg = r.isInteger() ? (int)(r.getIntValue() % 360) : 0;
	if (deg < 0)
		deg += 360;
	return deg % 90 ? 0 : deg;
}

static void ig_fixed_rect(const QPDFObjectHandle::Rectangle& b, IGFixedRect* r)
{
	r->left = ig_to_fixed(b.llx);
	r->top = ig_to_fixed(b.ury);
	r->right = ig_to_fixed(b.urx);
	r->bottom = ig_to_fixed(b.lly);
}

IG_EXPORT void* CPDPage_Acquire(void* doc, int pageNumber)
{
	IG_LOCK;
	IG_TRY
	{
		DocHandle* d = (DocHandle*)doc;
		if (!d)
			return new PageHandle(); // unbound: bound later by CPDPage_SetPDPage
		if (!d->doc || !d->doc->qpdf)
			return nullptr;
		auto const& pages = d->doc->qpdf->getAllPages();
		if (pageNumber < 0 || pageNumber >= (int)pages.size())
		{
			ig_set_error(-1, "page number out of range");
			return nullptr;
		}
		return new PageHandle{d->doc, pages[pageNumber]};
	}
	IG_CATCH(nullptr)
}

IG_EXPORT void CPDPage_Release(void* page)
{
	IG_LOCK;
	(void)page; // no per-page caches: the poppler copy belongs to the document
}

IG_EXPORT void CPDPage_Delete(void* page)
{
	IG_LOCK;
	delete (PageHandle*)page;
}

IG_EXPORT void CPDPage_GetCropBox(void* page, IGFixedRect* r)
{
	IG_LOCK;
	PageHandle* p = (PageHandle*)page;
	if (!ig_page_ok(p) || !r)
		return;
	IG_TRY { ig_fixed_rect(ig_crop_box(p), r); }
	IG_CATCH_VOID
}

IG_EXPORT void CPDPage_GetMediaBox(void* page, IGFixedRect* r)
{
	IG_LOCK;
	PageHandle* p = (PageHandle*)page;
	if (!ig_page_ok(p) || !r)
		return;
	IG_TRY { ig_fixed_rect(ig_media_box(p), r); }
	IG_CATCH_VOID
}

IG_EXPORT short CPDPage_GetRotation(void* page)
{
	IG_LOCK;
	PageHandle* p = (PageHandle*)page;
	if (!ig_page_ok(p))
		return 0;
	IG_TRY { return (short)ig_rotation(p); }
	IG_CATCH(0)
}

IG_EXPORT void CPDPage_SetPDPage(void* page, void* pdPage)
{
	IG_LOCK;
	PageHandle* p = (PageHandle*)page;
	PageHandle* from = (PageHandle*)pdPage;
	if (!p || !from || p == from)
		return;
	IG_TRY
	{
		p->doc = from->doc;
		p->page = from->page;
	}
	IG_CATCH_VOID
}

static void ig_poppler_quiet(const std::string&, void*) {}

// The document as poppler sees it: its own bytes, or qpdf's (unencrypted) output once it was
// edited or when it is encrypted (poppler does not get the password).
static poppler::document* ig_rendered(const DocPtr& doc)
{
	if (doc->rendered)
		return doc->rendered.get();
	poppler::set_debug_error_function(ig_poppler_quiet, nullptr);
	poppler::document* pd;
	if (doc->dirty || doc->qpdf->isEncrypted())
	{
		QPDFWriter w(*doc->qpdf);
		w.setOutputMemory();
		w.setPreserveEncryption(false);
		w.write();
		std::shared_ptr<Buffer> out = w.getBufferSharedPointer();
		poppler::byte_array data(out->getBuffer(), out->getBuffer() + out->getSize());
		pd = poppler::document::load_from_data(&data); // takes the bytes over
	}
	else
		pd = poppler::document::load_from_raw_data(doc->bytes.data(), (int)doc->bytes.size());
	if (!pd)
		return nullptr;
	doc->rendered.reset(pd);
	return pd;
}

IG_EXPORT int CPDPage_RenderTileToMemory(void* page, int smoothFlags, unsigned int flags, IGDoubleRect* area,
	unsigned char* buffer, int stride, double scaleX, double scaleY)
{
	IG_LOCK;
	PageHandle* p = (PageHandle*)page;
	IG_TRY
	{
		if (!ig_page_ok(p))
		{
			ig_set_error(-1, "no page");
			return -1;
		}
		int bpp = (int)flags;
		if (!area || !buffer || stride <= 0 || !(scaleX > 0) || !(scaleY > 0) || (bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32))
		{
			ig_set_error(-2, "invalid rendering arguments");
			return -2;
		}
		long left = lround(area->left), top = lround(area->top), right = lround(area->right), bottom = lround(area->bottom);
		if (right <= left || bottom <= top || right - left > 100000 || bottom - top > 100000)
		{
			ig_set_error(-2, "invalid tile");
			return -2;
		}
		int w = (int)(right - left), h = (int)(bottom - top);

		// Page size in pixels, after /Rotate.
		QPDFObjectHandle::Rectangle crop = ig_crop_box(p);
		double pw = crop.urx - crop.llx, ph = crop.ury - crop.lly;
		if (ig_rotation(p) % 180)
			std::swap(pw, ph);
		long pagew = (long)std::ceil(pw * scaleX - 1e-6), pageh = (long)std::ceil(ph * scaleY - 1e-6);

		// The part of the tile on the page.
		long x0 = std::max(left, 0L), y0 = std::max(top, 0L), x1 = std::min(right, pagew), y1 = std::min(bottom, pageh);
		poppler::image img;
		if (x1 > x0 && y1 > y0)
		{
			int index = -1;
			auto const& pages = p->doc->qpdf->getAllPages();
			for (size_t i = 0; i < pages.size(); i++)
				if (pages[i].getObjGen() == p->page.getObjGen())
					index = (int)i;
			poppler::document* pd = index < 0 ? nullptr : ig_rendered(p->doc);
			std::unique_ptr<poppler::page> pp(pd ? pd->create_page(index) : nullptr);
			if (!pp)
			{
				ig_set_error(-3, index < 0 ? "the page is not in its document" : "poppler cannot read the document");
				return -3;
			}
			poppler::page_renderer r;
			r.set_image_format(poppler::image::format_argb32);
			r.set_render_hint(poppler::page_renderer::text_antialiasing, smoothFlags & 1);
			r.set_render_hint(poppler::page_renderer::text_hinting, smoothFlags & 1);
			r.set_render_hint(poppler::page_renderer::antialiasing, smoothFlags & 2);
			img = r.render_page(pp.get(), 72.0 * scaleX, 72.0 * scaleY, (int)x0, (int)y0, (int)(x1 - x0), (int)(y1 - y0));
			if (!img.is_valid())
			{
				ig_set_error(-4, "poppler could not render the page");
				return -4;
			}
		}

		// Convert to the caller's layout, row by row; white outside the page.
		int rowBytes = (int)(((long)w * bpp + 7) / 8);
		int copy = std::min(rowBytes, stride);
		std::vector<unsigned char> row(rowBytes);
		for (int y = 0; y < h; y++)
		{
			std::fill(row.begin(), row.end(), bpp == 32 ? 0 : 255);
			long iy = top + y - y0;
			bool onRow = img.is_valid() && iy >= 0 && iy < img.height();
			const unsigned char* src = onRow ? (const unsigned char*)img.const_data() + iy * img.bytes_per_row() : nullptr;
			for (int x = 0; x < w; x++)
			{
				long ix = left + x - x0;
				unsigned int R = 255, G = 255, B = 255;
				if (src && ix >= 0 && ix < img.width())
				{
					uint32_t px;
					memcpy(&px, src + ix * 4, 4); // 0xAARRGGBB, premultiplied on an opaque white paper
					R = (px >> 16) & 255;
					G = (px >> 8) & 255;
					B = px & 255;
				}
				unsigned int gray = (299 * R + 587 * G + 114 * B + 500) / 1000;
				switch (bpp)
				{
				case 1:
					if (gray < 128)
						row[x >> 3] &= (unsigned char)~(0x80 >> (x & 7));
					break;
				case 8:
					row[x] = (unsigned char)gray;
					break;
				case 24:
					row[3 * x] = (unsigned char)R;
					row[3 * x + 1] = (unsigned char)G;
					row[3 * x + 2] = (unsigned char)B;
					break;
				default:
				{
					unsigned int K = 255 - std::max(R, std::max(G, B));
					unsigned char* c = &row[4 * x];
					if (K < 255)
					{
						c[0] = (unsigned char)((255 - R - K) * 255 / (255 - K));
						c[1] = (unsigned char)((255 - G - K) * 255 / (255 - K));
						c[2] = (unsigned char)((255 - B - K) * 255 / (255 - K));
					}
					else
						c[0] = c[1] = c[2] = 0;
					c[3] = (unsigned char)K;
				}
				}
			}
			memcpy(buffer + (size_t)y * stride, row.data(), copy);
		}
		return 0;
	}
	IG_CATCH(-1)
}
