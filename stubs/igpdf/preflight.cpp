// preflight.cpp - part of the stand-in for the vendor's IGPDF19nu.dll (see igpdf.h):
// a plain preflight that checks a few PDF/A rules with qpdf and reports each failure as a record.
#include "igpdf.h"
#include <qpdf/QPDFPageObjectHelper.hh>
#include <cstring>
#include <set>

enum { IG_PF_OK = 0, IG_PF_NOT_COMPLIANT = 1, IG_PF_NO_METADATA = 100, IG_PF_ENCRYPTED = 101, IG_PF_FONT_NOT_EMBEDDED = 102 };
static const int IG_PF_DESCRIPTION_LENGTH = 1024;

struct Preflight { DocPtr doc; };

struct PreflightReport
{
	int code;
	std::string description;
	std::vector<std::unique_ptr<PreflightReport>> records;
};

static void ig_pf_add(PreflightReport* r, int code, const std::string& description)
{
	r->records.emplace_back(new PreflightReport{code, description, {}});
}

static bool ig_font_embedded(QPDFObjectHandle font)
{
	if (font.getKey("/Subtype").isNameAndEquals("/Type0"))
	{
		QPDFObjectHandle d = font.getKey("/DescendantFonts");
		if (!d.isArray() || d.getArrayNItems() < 1 || !d.getArrayItem(0).isDictionary())
			return false;
		font = d.getArrayItem(0);
	}
	if (font.getKey("/Subtype").isNameAndEquals("/Type3"))
		return true; // its glyphs are content streams of the font itself
	QPDFObjectHandle fd = font.getKey("/FontDescriptor");
	return fd.isDictionary() && (fd.hasKey("/FontFile") || fd.hasKey("/FontFile2") || fd.hasKey("/FontFile3"));
}

IG_EXPORT void* CPDFPreflight_Create(void* doc)
{
	IG_LOCK;
	DocHandle* d = (DocHandle*)doc;
	if (!d || !d->doc)
		return nullptr;
	IG_TRY { return new Preflight{d->doc}; }
	IG_CATCH(nullptr)
}

IG_EXPORT void CPDFPreflight_Delete(void* pf)
{
	IG_LOCK;
	delete (Preflight*)pf;
}

IG_EXPORT void* CPDFPreflight_VerifyCompliance(void* pf, int profile, int startPage, int pageCount)
{
	(void)profile; // one rule set for every profile
	IG_LOCK;
	Preflight* p = (Preflight*)pf;
	if (!p || !p->doc || !p->doc->qpdf)
		return nullptr;
	IG_TRY
	{
		QPDF& q = *p->doc->qpdf;
		std::unique_ptr<PreflightReport> r(new PreflightReport{IG_PF_OK, "", {}});
		QPDFObjectHandle meta = q.getRoot().getKey("/Metadata");
		if (!meta.isStream())
			ig_pf_add(r.get(), IG_PF_NO_METADATA, "Catalog has no /Metadata (XMP metadata) stream");
		if (q.getTrailer().hasKey("/Encrypt"))
			ig_pf_add(r.get(), IG_PF_ENCRYPTED, "Document is encrypted");
		auto const& pages = q.getAllPages();
		int n = (int)pages.size();
		int first = startPage < 0 ? 0 : startPage;
		int last = pageCount <= 0 || pageCount > n - first ? n : first + pageCount;
		for (int i = first; i < last; i++)
		{
			QPDFObjectHandle res = QPDFPageObjectHelper(pages[i]).getAttribute("/Resources", false);
			QPDFObjectHandle fonts = res.isDictionary() ? res.getKey("/Font") : res;
			if (!fonts.isDictionary())
				continue;
			std::set<std::string> seen;
			for (auto const& key : fonts.getKeys())
			{
				QPDFObjectHandle font = fonts.getKey(key);
				if (!font.isDictionary() || ig_font_embedded(font))
					continue;
				QPDFObjectHandle base = font.getKey("/BaseFont");
				std::string name = (base.isName() ? base.getName() : key).substr(1);
				if (seen.insert(name).second)
					ig_pf_add(r.get(), IG_PF_FONT_NOT_EMBEDDED, "Font " + name + " on page " + std::to_string(i + 1) + " is not embedded");
			}
		}
		bool ok = r->records.empty();
		r->code = ok ? IG_PF_OK : IG_PF_NOT_COMPLIANT;
		r->description = ok ? "Document complies with the profile" : "Document does not comply with the profile";
		return r.release();
	}
	IG_CATCH(nullptr)
}

IG_EXPORT void CPDFPreflightReport_Delete(void* r)
{
	IG_LOCK;
	delete (PreflightReport*)r;
}

IG_EXPORT int CPDFPreflightReport_GetDescriptionLength(void)
{
	IG_LOCK;
	return IG_PF_DESCRIPTION_LENGTH;
}

IG_EXPORT int CPDFPreflightReport_GetDescription(void* r, char* buf)
{
	IG_LOCK;
	if (!buf)
		return 0;
	buf[0] = 0;
	if (!r)
		return 0;
	IG_TRY
	{
		const std::string& d = ((PreflightReport*)r)->description;
		ig_out_string(d, buf, IG_PF_DESCRIPTION_LENGTH - 1);
		return (int)strlen(buf);
	}
	IG_CATCH(0)
}

IG_EXPORT int CPDFPreflightReport_GetCode(void* r)
{
	IG_LOCK;
	return r ? ((PreflightReport*)r)->code : 0;
}

IG_EXPORT int CPDFPreflightReport_GetRecordCount(void* r)
{
	IG_LOCK;
	return r ? (int)((PreflightReport*)r)->records.size() : 0;
}

IG_EXPORT void* CPDFPreflightReport_GetRecord(void* r, int i)
{
	IG_LOCK;
	PreflightReport* p = (PreflightReport*)r;
	if (!p || i < 0 || i >= (int)p->records.size())
		return nullptr;
	return p->records[i].get();
}
